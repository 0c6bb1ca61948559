/*
 * Holds the state for creating one issue at a manually chosen 3D location, using the model's
 * active view. The header view model supplies the title, the description and the viewpoints, and
 * its IsValid changes are passed on so that validity covers both the header and the base checks.
 * On publish, the first viewpoint is refreshed from the active view and stamped with the manual
 * location. It is then packed with its snapshot into a single creation DTO. Once the base reports
 * the publish, the new issue's id is stored. A one-shot handler then waits for the next issue
 * reload to show that issue's manual location.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Properties;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using System.Windows.Input;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using Unity;
using ApiMappingExtensions = PriraTix.JalsaBex.Addins.Common.Extensions.ApiMappingExtensions;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels
{
    public class IssueFromManualCreationViewModel : IssueInformationViewModel, IWithIssueHeaderViewModel
    {
        /// <summary>
        /// Id of the first published issue, written in OnIssuesPublished and read when the reload
        /// event fires.
        /// </summary>
        private int createdIssueId;

        public IssueFromManualCreationViewModel()
            : base()
        {
            this.IssueHeaderViewModel = new IssueHeaderViewModel();
        }

        public IssueFromManualCreationViewModel(
            IJalsaBexApiClient apiClient,
            IApiContextFactory apiContextFactory,
            AddinReferenceBase addinReference,
            JalsaBexViewModel jalsaBexViewModel,
            Point3D manualLocation) :
                base(apiClient, apiContextFactory, jalsaBexViewModel, IssueEditMode.Creation)
        {
            this.IssueHeaderViewModel = new IssueHeaderViewModel(addinReference);
            this.IssueCommentsViewModel = new IssueCommentsViewModel(jalsaBexViewModel, null, EditMode);
            // Raises this view model's IsValid when the header's validity changes, so bindings
            // re-read the combined getter.
            this.IssueHeaderViewModel.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == nameof(IsValid))
                {
                    OnPropertyChanged(nameof(IsValid));
                }
            };
            this.Source = addinReference.IssueCreationSource;
            this.ManualLocation = manualLocation;
            // Every property change makes WPF re-query CanExecute, so command-bound buttons follow
            // validity changes.
            PropertyChanged += (sender, args) => { CommandManager.InvalidateRequerySuggested(); };
        }

        public override string WindowTitle
        {
            get { return Resources.Title_IssueInformationWindow_CreateFromActualView; }
        }

        private Point3D ManualLocation { get; }

        public IssueCommentsViewModel IssueCommentsViewModel { get; }

        public IssueHeaderViewModel IssueHeaderViewModel { get; }

        protected override void OnIssuesPublished(List<global::JalsaBex.Common.WebAPI.Models.Model.v2.IssueModificationSummary> publishedIssues)
        {
            // With an empty list nothing is subscribed, so no location window appears.
            if (publishedIssues.Count > 0)
            {
                createdIssueId = publishedIssues[0].Id;
                // The match is not searched for here; it is done after the reload, when the issue
                // list can contain the created issue.
                this.JalsaBexViewModel.IssuesReloaded += JalsaBexViewModel_IssuesReloaded;
            }
        }

        private void JalsaBexViewModel_IssuesReloaded(object sender, EventArgs e)
        {
            // Unsubscribing first makes the handler run once per publish, even when no issue
            // matches the id.
            this.JalsaBexViewModel.IssuesReloaded -= JalsaBexViewModel_IssuesReloaded;
            IssueViewModel issueVm = this.JalsaBexViewModel.Issues.FirstOrDefault(f => f.Issue.Id ==
                                                                                       createdIssueId);
            if (issueVm != null)
            {
                // If the resolved service is null, the null-conditional call skips showing the
                // location.
                IocContainer.Instance.Resolve<ShowNewManualLocationBase>()
                    ?.Show(new ManualLocation(issueVm, issueVm.CurrentViewpoint.Viewpoint));
            }
        }

        public override bool IsValid
        {
            // True only when both the header and the base view model report valid.
            get { return this.IssueHeaderViewModel.IsValid && base.IsValid; }
        }

        protected override IEnumerable<IssueCreationDto> GetIssuesToPublish(IProgress<ReportProgress> reportProgress)
        {
            global::JalsaBex.Common.WebAPI.Models.Model.v2.IssueSummaryInputFull issueSummary = CreateIssueFromIssueDetails();
            // First() throws when the header has no viewpoints, so one must be added through
            // AddNewViewpoint before publishing.
            ViewpointViewModel viewpointVm = this.IssueHeaderViewModel.Viewpoints.First();
            // Runs before PendingUpdateData is read below, so the location, the viewpoint input
            // and the snapshot are taken from the refreshed data.
            UpdateViewpointFromModelInformationProvider(viewpointVm, reportProgress, SaveViewState);
            viewpointVm.PendingUpdateData.ManualLocation = this.ManualLocation.ToWebApiPoint3D();
            issueSummary.Title = this.IssueHeaderViewModel.Title;
            issueSummary.Description = this.IssueHeaderViewModel.Description;
            issueSummary.Viewpoints = new List<global::JalsaBex.Common.WebAPI.Models.Model.v2.ViewpointInput> { viewpointVm.PendingUpdateData.ToViewpointInput() };
            var issueCreationDto = new IssueCreationDto(){
                IssueSummary = issueSummary,
                ViewpointsSnapshots = new List<byte[]>()
                {
                    viewpointVm.PendingUpdateData.SnapshotBytes
                }
                };
            // As an iterator, none of the steps above run until the caller enumerates the result,
            // and then exactly one DTO is produced.
            yield return issueCreationDto;
        }

        protected override int GetIssuesToCreateCount()
        {
            // Matches the single DTO yielded by GetIssuesToPublish.
            return 1;
        }

        /// <summary>
        /// Only the first viewpoint in this list is used when publishing.
        /// </summary>
        public void AddNewViewpoint(ViewpointViewModel viewpointVm)
        {
            this.IssueHeaderViewModel.Viewpoints.Add(viewpointVm);
        }
        
        /// <summary>
        /// Requests the selected elements, and the view state only when includeViewState is true;
        /// the provider writes the result into viewpointVm.
        /// </summary>
        private void UpdateViewpointFromModelInformationProvider(ViewpointViewModel viewpointVm, IProgress<ReportProgress> reportProgress, bool includeViewState)
        {
            var modelViewInformation = new ModelViewInformationRequested(reportProgress)
                .IncludeSelectedElements()
                .IncludeViewState(includeViewState);
            this.JalsaBexViewModel.ModelInformationProvider.UpdateViewpointFromActiveView(modelViewInformation, viewpointVm);
        }
    }
}
