/*
 * Loads one existing issue and lets the user edit and republish it. The constructor fetches the
 * issue detail synchronously, then builds the header, comments, attachments and history child view
 * models from it and subscribes to their events. Title, description and detail selections are
 * filled at once, while comments, history and attachments are filled by an initialization task
 * registered with the base class. Viewpoint deletions collect in a list while the dialog is open.
 * At publish time the header, details, new snapshots and that list are packed into a single update
 * DTO for IssuePublisher. Edit mode is Edition or ReadOnly depending on the permission service.
 */
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.Utils;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;

using JalsaBex.Common.Threading;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using JalsaBex.Common.WebAPI.Models.Model.v2.Common;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels
{
    /// <summary>
    /// Issue edit dialog view model.
    /// </summary>
    public class EditIssueViewModel : IssueInformationViewModel, IWithIssueHeaderViewModel
    {
        #region Private/Public Fields

        /// <summary>
        /// Issue detail fetched once in the constructor; it is the source for every child view
        /// model and supplies the issue id when publishing.
        /// </summary>
        private readonly IssueDetail issue;
        private readonly IJalsaBexApiClient apiClient;
        private readonly IApiContextFactory apiContextFactory;
        /// <summary>
        /// Server ids of stored viewpoints the user deleted in this session, without duplicates;
        /// sent as ViewpointToDeleteId when publishing.
        /// </summary>
        private readonly List<int> viewpointIdsToDelete;
        private IssueHeaderViewModel issueHeaderViewModel;

        #endregion

        #region Overrides

        /// <inheritdoc />
        public override string WindowTitle =>
            string.Format(Properties.Resources.Title_IssueInformationWindow_Edit, issue.Number) +
            (EditMode == IssueEditMode.ReadOnly ? " " + Properties.Resources.WindowTitle_ReadOnlyTag : string.Empty);

        #endregion

        #region Public Properties

        /// <summary>
        /// View model for issue comments.
        /// </summary>
        public IssueCommentsViewModel IssueCommentsViewModel { get; }

        /// <summary>
        /// View model for issue attachments.
        /// </summary>
        public IssueAttachmentsViewModel IssueAttachmentsViewModel { get; }

        /// <summary>
        /// View model for issue history.
        /// </summary>
        public IssueHistoryViewModel IssueHistoryViewModel { get; }

        /// <summary>
        /// View model for issue header.
        /// </summary>
        public IssueHeaderViewModel IssueHeaderViewModel
        {
            get => issueHeaderViewModel;
            set
            {
                issueHeaderViewModel = value;
                // An empty property name raises change notification for every property, so
                // bindings such as WindowTitle and IsValid refresh along with the header.
                OnPropertyChanged(string.Empty);
            }
        }

        #endregion

        /// <summary>
        /// Edit mode is decided from permissionService.CanEditIssue() before the body runs, so the
        /// comments and attachments view models receive the already chosen EditMode.
        /// </summary>
        public EditIssueViewModel(IssueViewModel issueVm, JalsaBexViewModel jalsaBexViewModel, IJalsaBexApiClient apiClient, IApiContextFactory apiContextFactory, IPermissionService permissionService)
            : base(apiClient, apiContextFactory, jalsaBexViewModel, permissionService.CanEditIssue() ? IssueEditMode.Edition : IssueEditMode.ReadOnly)
        {
            this.apiClient = apiClient;
            this.apiContextFactory = apiContextFactory;
            viewpointIdsToDelete = new List<int>();
            // Blocks until the detail arrives, because every following line reads from issue.
            issue = TaskHelper.RunSync(() => apiClient.GetIssueDetail(apiContextFactory.CreateIssueContext(issueVm.Issue.Id)));

            IssueHeaderViewModel = new IssueHeaderViewModel(jalsaBexViewModel.AddinReference);
            IssueHeaderViewModel.Viewpoints.AddRange(issue.Viewpoints.Select(vp => new ViewpointViewModel(vp, issue)));
            IssueHeaderViewModel.CurrentViewpointDeleteRequested += OnCurrentViewpointDelete;
            IssueCommentsViewModel = new IssueCommentsViewModel(jalsaBexViewModel, issue, EditMode);
            IssueCommentsViewModel.ViewpointWithCommentCreated += OnNewViewpointCreated;
            IssueCommentsViewModel.UpdateIssuesHistory += OnUpdateIssuesHistory;
            IssueAttachmentsViewModel = new IssueAttachmentsViewModel(jalsaBexViewModel.SelectedHub.Id, issue.ProjectId, issue.Id, apiClient, EditMode);
            IssueAttachmentsViewModel.UpdateIssuesHistory += OnUpdateIssuesHistory;
            IssueHistoryViewModel = new IssueHistoryViewModel();

            // Order matters: header and details are set synchronously from the loaded issue, while
            // the extended info awaits an API call and is handed to the base class as an
            // initialization task.
            InitializeIssueHeaderViewModel();
            InitializeIssueDetails();
            RegisterInitializationTask(InitializeIssueExtendedInfo());
        }

        #region Event Handlers

        private void OnUpdateIssuesHistory(object sender, EventArgs e)
        {
            // Passes false so a refresh reloads comments and history without appending
            // issue.Attachments a second time onto the attachment list filled at startup.
            InitializeIssueExtendedInfo(false);
        }

        /// <summary>
        /// Asks the comments view model whether any comment refers to the viewpoint, and passes
        /// that flag to DeleteCurrentViewpoint. The id is recorded for deletion only when that call
        /// returns true and the viewpoint has a server id. A viewpoint with a null Id is only
        /// removed from the header.
        /// </summary>
        private void OnCurrentViewpointDelete(object sender, ViewpointUpdateRequestedEventArgs args)
        {
            bool containsMessage = false;
            int? currentViewpointId = args.ViewpointViewModel.Viewpoint.Id;
            if (currentViewpointId.HasValue)
            {
                containsMessage = IssueCommentsViewModel.HasCommentsAssociatedToViewpoint(currentViewpointId.Value);
            }

            if (IssueHeaderViewModel.DeleteCurrentViewpoint(containsMessage) && currentViewpointId.HasValue
                                                                      && !viewpointIdsToDelete.Contains(currentViewpointId.Value))
            {
                viewpointIdsToDelete.Add(currentViewpointId.Value);
            }
        }

        private void OnNewViewpointCreated(object sender, ViewpointCommentCreateEventArgs args)
        {
            // if there are no default viewpoint when creating a new viewpoint, that will set to default.
            if (!IssueHeaderViewModel.Viewpoints.Any(vp => vp.IsDefault))
            {
                args.ViewpointViewModel.IsDefault = true;
            }

            // The new viewpoint has a snapshot from the comment; GetIssuesToUpdateToPublish sends
            // it on the next publish.
            IssueHeaderViewModel.Viewpoints.Add(args.ViewpointViewModel);
        }

        #endregion

        #region Helper Methods

        private void InitializeIssueHeaderViewModel()
        {
            IssueHeaderViewModel.Title = issue.Title;
            IssueHeaderViewModel.Description = issue.Description;
        }

        private void InitializeIssueDetails()
        {
            IssueDetails.BeginSetSelectedValues();
            IssueDetails.Group = issue.Group;
            IssueDetails.AuthorEmail = issue.Author?.Email;
            // With a null Author both parts are null and the result is " ", not null, because
            // string concatenation treats null as empty.
            IssueDetails.AuthorFullName = issue.Author?.FirstName + " " + issue.Author?.LastName;
            IssueDetails.CreationDate = issue.CreationDate;
            IssueDetails.SetDisciplines(issue.Disciplines.Select(d => d.Id));
            IssueDetails.SetSelectedTeams(issue.Confidentiality.Teams.Select(t => t.Team.Id));
            IssueDetails.SetSelectedNotifiableEntities(issue.NotifyList.UsersToNotify.Select(utn => utn.Id), issue.NotifyList.TeamsToNotify.Select(ttn => ttn.Team.Id));
            IssueDetails.SetSelectedPriority(issue.Priority?.Id);
            IssueDetails.SetSelectedProjectPhase(issue.ProjectPhase?.Id);
            IssueDetails.SetSelectedProjectZone(issue.ProjectZone?.Id);
            IssueDetails.SetSelectedStatus(issue.Status?.Id);
            IssueDetails.SetSelectedUser(issue.AssignedTo?.Id);
            IssueDetails.SetSelectedType(issue.Type?.Id);
            IssueDetails.SetSelectedDueDate(issue.DueDate);
            IssueDetails.IsRestricted = issue.IsRestricted;
            // The restricted flag is set both as a plain property and as the selected visibility
            // option.
            IssueDetails.SetSelectedVisibility(issue.IsRestricted);
            IssueDetails.SetSelectedProjectAttributes(issue.CustomAttributes.Select(a => a.ToExternalIssueProjectAttribute()).ToList());
            IssueDetails.EndSetSelectedValues();
        }

        /// <summary>
        /// Comments are rebuilt from the issue loaded at construction, but history is fetched from
        /// the API again on every call. Attachments are added only when addAttachments is true.
        /// </summary>
        internal async Task InitializeIssueExtendedInfo(bool addAttachments = true)
        {
            IssueCommentsViewModel.SetComments(IssueCommentsViewModel.GetAllIssueComments(issue));
            IssueApiContext issueApiContext = apiContextFactory.CreateIssueContext(issue.Id);
            IssueHistory history = await apiClient.GetIssueHistory(issueApiContext);
            // Replaces the whole change set list rather than appending, so repeated calls do not
            // duplicate history entries.
            IssueHistoryViewModel.ChangeSets = history.ChangeSets.Select(c => new IssueChangeSetViewModel(c)).ToList();

            if (addAttachments && issue.Attachments.Count > 0)
            {
                IssueAttachmentsViewModel.Attachments.AddRange(issue.Attachments.Select(a => a.ToExternalAttachmentViewModel()).ToList());
            }
        }

        #endregion

        #region Publishing Methods

        /// <inheritdoc/>
        protected override IEnumerable<IssueCreationDto> GetIssuesToPublish(IProgress<Models.ReportProgress> reportProgress)
        {
            // This view model only updates issues; the creation path inherited from the base class
            // is refused, and publishing goes through the PublishIssues override.
            throw new InvalidOperationException("Use GetIssuesToUpdateToPublish");
        }


        /// <summary>
        /// Iterator method: nothing runs until the publisher enumerates it, and it yields exactly
        /// one DTO. If several viewpoints are marked default, the last one in the list sets
        /// DefaultViewpointId. Only viewpoints carrying a NewSnapshot are sent. snapshots and
        /// viewpoints are appended together, so index i of one matches index i of the other.
        /// </summary>
        private IEnumerable<IssueUpdateDto> GetIssuesToUpdateToPublish()
        {
            var update = CreateIssueFromIssueDetailsUpdate();
            update.Title = IssueHeaderViewModel.Title;
            update.Description = IssueHeaderViewModel.Description;
            List<byte[]> snapshots = new List<byte[]>();
            List<ViewpointIssueUpdateInput> viewpoints = new List<ViewpointIssueUpdateInput>();
            foreach (ViewpointViewModel viewpoint in IssueHeaderViewModel.Viewpoints)
            {
                if (viewpoint.IsDefault)
                {
                    update.DefaultViewpointId = viewpoint.ViewpointId;
                }

                if (viewpoint.NewSnapshot != null)
                {
                    // A viewpoint without a server id is sent with Id -1.
                    var viewpointInput = new ViewpointIssueUpdateInput
                                         {
                                             Id = viewpoint.ViewpointId ?? -1,
                                             IsAnnotated = true,
                                             SourceType = viewpoint.Source,
                                             ViewName = viewpoint.ViewName,
                                             ModelName = viewpoint.ModelName,
                                         };
                    snapshots.Add(viewpoint.NewSnapshot);
                    viewpoints.Add(viewpointInput);
                }
            }

            var updateInput = new IssueInputUpdateFull
                              {
                                  IssueProperties = update,
                                  ViewpointsToUpdate = viewpoints,
                              };

            var issueToUpdate = new IssueUpdateDto
                                {
                                    IssueId = issue.Id,
                                    IssueSummaryPropertiesWithViewpoints = updateInput,
                                    ViewpointsSnapshots = snapshots,
                                };
            // The list itself is assigned, not a copy, so the DTO holds every deletion recorded up
            // to the moment of enumeration.
            issueToUpdate.IssueSummaryPropertiesWithViewpoints.IssueProperties.ViewpointToDeleteId = viewpointIdsToDelete;
            yield return issueToUpdate;
        }

        /// <inheritdoc />
        protected override int GetIssuesToCreateCount()
        {
            // Matches the single DTO yielded by GetIssuesToUpdateToPublish; PublishIssues passes
            // it to the publisher as IssuesToCreateCount.
            return 1;
        }

        /// <inheritdoc />
        protected override async Task<List<IssueModificationSummary>> PublishIssues()
        {
            // The publisher uses the API client exposed by JalsaBexViewModel, not the apiClient
            // field passed to the constructor.
            var publisher = new IssuePublisher(JalsaBexViewModel.ApiClient, apiContextFactory);
            // Enumeration, and so the reading of header, details and viewpoints, is deferred until
            // the publisher iterates.
            var issuesToUpdate = GetIssuesToUpdateToPublish();
            var issuesPublished =
                await publisher.PublishIssues(issuesToUpdate,
                                              IssuesToCreateCount,
                                              ProgressViewModel.ReportProgress,
                                              PublishCancelTokenSource.Token,
                                              Properties.Resources.Progress_UpdateIssue_Title);
            return issuesPublished;
        }

        #endregion

        /// <summary>
        /// Reads the backing field directly; the dialog is valid only when the header and the base
        /// details are both valid.
        /// </summary>
        public override bool IsValid => issueHeaderViewModel.IsValid && base.IsValid;
    }
}
