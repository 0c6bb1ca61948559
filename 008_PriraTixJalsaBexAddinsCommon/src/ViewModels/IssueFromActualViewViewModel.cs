using System;
using System.Collections.Generic;
using System.Linq;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Services;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels
{
    /// <summary>
    /// Creates an issue from the host's active view: the viewpoint the host adds to the header, without a manual location.
    /// </summary>
    public class IssueFromActualViewViewModel : IssueFromManualCreationViewModel
    {
        public IssueFromActualViewViewModel(
            IJalsaBexApiClient apiClient,
            IApiContextFactory apiContextFactory,
            AddinReferenceBase addinReference,
            JalsaBexViewModel jalsaBexViewModel) :
                base(apiClient, apiContextFactory, addinReference, jalsaBexViewModel, null)
        {
        }

        protected override IEnumerable<IssueCreationDto> GetIssuesToPublish(IProgress<ReportProgress> reportProgress)
        {
            global::JalsaBex.Common.WebAPI.Models.Model.v2.IssueSummaryInputFull issueSummary = CreateIssueFromIssueDetails();
            ViewpointViewModel viewpointVm = this.IssueHeaderViewModel.Viewpoints.First();
            var modelViewInformation = new ModelViewInformationRequested(reportProgress)
                .IncludeSelectedElements()
                .IncludeViewState(SaveViewState);
            this.JalsaBexViewModel.ModelInformationProvider.UpdateViewpointFromActiveView(modelViewInformation, viewpointVm);
            issueSummary.Title = this.IssueHeaderViewModel.Title;
            issueSummary.Description = this.IssueHeaderViewModel.Description;
            issueSummary.Viewpoints = new List<global::JalsaBex.Common.WebAPI.Models.Model.v2.ViewpointInput> { viewpointVm.PendingUpdateData.ToViewpointInput() };
            yield return new IssueCreationDto
            {
                IssueSummary = issueSummary,
                ViewpointsSnapshots = new List<byte[]> { viewpointVm.PendingUpdateData.SnapshotBytes }
            };
        }

        /// <summary>
        /// The issue has no manual location to show once published.
        /// </summary>
        protected override void OnIssuesPublished(List<global::JalsaBex.Common.WebAPI.Models.Model.v2.IssueModificationSummary> publishedIssues)
        {
        }
    }
}
