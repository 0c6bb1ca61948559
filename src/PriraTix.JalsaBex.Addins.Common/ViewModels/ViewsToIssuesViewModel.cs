/*
 * Turns each view the host adds into a choosable entry, and lets the user's selection drive
 * CanPublish. Publishing walks a copy of the selection. For each picked view it raises
 * IssueInformationRequested synchronously, and the handler must set the request's
 * ViewpointViewModel with pending update data. It then builds the issue summary from the shared
 * details, the view's name and that viewpoint.
 */
using System.Collections.ObjectModel;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Properties;
using PriraTix.JalsaBex.Addins.Common.Services;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels
{
    /// <summary>
    /// Publishes views of the model as issues. The host fills <see cref="Views"/>; the user picks the views to publish
    /// and the issue details they share. For each picked view, <see cref="IssueInformationRequested"/> asks the host for
    /// its viewpoint; the Web API then creates the issue, or updates the issue that already holds the view (same view
    /// unique id).
    /// </summary>
    public class ViewsToIssuesViewModel : IssueInformationViewModel
    {
        private bool includeSavedViewpointComments;

        public ViewsToIssuesViewModel(
            IJalsaBexApiClient apiClient,
            IApiContextFactory apiContextFactory,
            JalsaBexViewModel jalsaBexViewModel,
            AddinReferenceBase addinReference) :
                base(apiClient, apiContextFactory, jalsaBexViewModel, IssueEditMode.Creation)
        {
            Source = addinReference.IssueCreationSource;
            // Only added views are mirrored into the available list; views removed from Views, or
            // a reset, leave the list unchanged.
            Views.CollectionChanged += (_, e) =>
                AvailableViewToPublishViewModels.AddRange(e.NewItems?.Cast<ViewViewModel>().Select(v => new ViewToPublishViewModel(v)) ?? []);
            // CanPublish depends on the selection count, so every selection change raises it.
            SelectedViewToPublishViewModels.CollectionChanged += (_, _) => OnPropertyChanged(nameof(CanPublish));
        }

        public event EventHandler<ViewpointUpdateRequestedEventArgs> IssueInformationRequested;

        public override string WindowTitle => Resources.Title_ViewsToIssuesWindow;

        public ObservableCollection<ViewViewModel> Views { get; } = [];

        public ObservableCollection<ViewToPublishViewModel> AvailableViewToPublishViewModels { get; } = [];

        public ObservableCollection<ViewToPublishViewModel> SelectedViewToPublishViewModels { get; } = [];

        public bool IncludeSavedViewpointComments
        {
            get => includeSavedViewpointComments;
            set
            {
                includeSavedViewpointComments = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// For example, with valid details but no view picked, this is false.
        /// </summary>
        public override bool CanPublish => base.CanPublish && SelectedViewToPublishViewModels.Count > 0;

        protected override int GetIssuesToCreateCount() => SelectedViewToPublishViewModels.Count;

        protected override IEnumerable<IssueCreationDto> GetIssuesToPublish(IProgress<ReportProgress> reportProgress)
        {
            // A copy, so changes to the selection while this lazy sequence is enumerated don't
            // disturb the loop.
            foreach (var viewToPublish in SelectedViewToPublishViewModels.ToList())
            {
                var request = new ViewpointUpdateRequestedEventArgs
                {
                    ViewId = viewToPublish.View.Id,
                    Progress = reportProgress,
                    UpdateViewState = SaveViewState
                };
                // The handler must set request.ViewpointViewModel and its pending data before
                // returning, because the next lines read both.
                IssueInformationRequested?.Invoke(this, request);

                var viewpoint = request.ViewpointViewModel.PendingUpdateData;
                var issueSummary = CreateIssueFromIssueDetails();
                issueSummary.Title = viewToPublish.View.Name;
                // The description is the saved viewpoint's red lines rather than user text; the
                // title is the view's name.
                issueSummary.Description = request.ViewpointViewModel.SavedViewpointRedLines;
                issueSummary.UpdateIssuesWithViewUniqueId = true;
                issueSummary.Viewpoints = [viewpoint.ToViewpointInput()];
                yield return new IssueCreationDto
                {
                    IssueSummary = issueSummary,
                    ViewpointsSnapshots = [viewpoint.SnapshotBytes ?? []]
                };
            }
        }
    }
}
