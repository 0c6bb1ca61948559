/*
 * Abstract WPF base view model for dialogs that create or edit issues, shared by subclasses that
 * decide which issues to send and how many. Its constructor reloads the project details from the
 * API, then reuses or builds the issue details view model and wires the publish, cancel and clear
 * commands. A publish flows from ExecutePublishCommandAsync to PublishAsync, which calls
 * PreparePublish to set up cancellation, progress and the busy flag, then PublishIssues, which
 * passes the subclass's issues to an IssuePublisher. The finally block of PublishAsync tears that
 * state down again, so the cancellation source exists only while a publish is running.
 */
using System.Linq;
using PriraTix.JalsaBex.Addins.Common.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using PriraTix.JalsaBex.Addins.Common.Exceptions;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Properties;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.Utils;
using JalsaBex.Common.Threading;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using JalsaBex.Common.WebAPI.Models.Model.v2.Enums;
using JalsaBex.Common.WebAPI.Models.Model.v2.Common;
using PriraTix.JalsaBex.Data.Exceptions;
using Newtonsoft.Json;
using PriraTix.JalsaBex.Addins.Common.ViewModels.IssueProjectAttributes;
using System.Windows;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels
{
    public abstract class IssueInformationViewModel : ViewModel
    {
        /// <summary>
        /// The API client and context factory are used by the constructor and by PublishIssues; the
        /// parameterless constructor leaves both unset.
        /// </summary>
        private readonly IJalsaBexApiClient apiClient;
        private readonly IApiContextFactory apiContextFactory;
        private bool isBusy;
        private int issuesToCreateCount;
        private IssueDetailsViewModel issueDetailsViewModel;


        /// <summary>
        /// Created in PreparePublish and disposed then set to null in the finally block of
        /// PublishAsync, so it is non-null only during a publish.
        /// </summary>
        protected CancellationTokenSource PublishCancelTokenSource;

        public abstract string WindowTitle { get; }

        /// <summary>
        /// Drives the CanExecute of PublishCommand: publishing is blocked while a publish runs,
        /// while the form is invalid, or in NoEdition mode.
        /// </summary>
        public virtual bool CanPublish => !IsBusy && IsValid && (EditMode != IssueEditMode.NoEdition);

        public virtual bool IsInEditMode => EditMode == IssueEditMode.Edition || EditMode == IssueEditMode.MultipleEdition;
        public ICommand PublishCommand { get; set; }
        public ICommand CancelPublishCommand { get; }
        public ICommand ClearAllIssueDetailsCommand { get; }

        /// <summary>
        /// Raises change notification so bindings such as the cancel command's CanExecute, which
        /// checks IsBusy first, see the new state.
        /// </summary>
        public bool IsBusy
        {
            get => isBusy;
            set
            {
                isBusy = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Set by PreparePublish from the subclass's GetIssuesToCreateCount and passed on to the
        /// publisher as the expected total.
        /// </summary>
        public int IssuesToCreateCount
        {
            get => issuesToCreateCount;
            set
            {
                issuesToCreateCount = value;
                OnPropertyChanged();
            }
        }

        public IssueCreationSource Source { get; protected set; }

        public JalsaBexViewModel JalsaBexViewModel { get; }

        public IssueHeaderViewModel IssueHeaderViewModel { get; set; }

        public IssueEditMode EditMode { get; }

        public IssueDetailsViewModel IssueDetails
        {
            get => issueDetailsViewModel;
            set
            {
                issueDetailsViewModel = value;
                OnPropertyChanged();
            }
        }


        public ProgressViewModel ProgressViewModel { get; set; }

        /// <summary>
        /// Valid only when both the issue details and the base view model are valid;
        /// OnPropertyChanged re-raises this whenever IsModified changes.
        /// </summary>
        public override bool IsValid
        {
            get => issueDetailsViewModel.IsValid && base.IsValid;
        }

        /// <summary>
        /// True only in Creation mode and only when the current user's IncludeViewpointViewState
        /// add-in setting is on.
        /// </summary>
        protected bool SaveViewState { get; set; }

        protected IssueInformationViewModel()
        {
            
        }

        /// <summary>
        /// Builds the view model against the current project; the API call inside blocks the
        /// calling thread until it completes.
        /// </summary>
        protected IssueInformationViewModel(IJalsaBexApiClient apiClient, IApiContextFactory apiContextFactory, JalsaBexViewModel jalsaBexViewModel, IssueEditMode editMode)
        {
            this.apiClient = apiClient;
            this.apiContextFactory = apiContextFactory;

            EditMode = editMode;

            JalsaBexViewModel = jalsaBexViewModel;

            try
            {
                //need to update project in the JalsaBexViewModel since this object can contain information that's no longer valid on the front-end
                var apiContext = apiContextFactory.CreateProjectApiContext();
                // Runs the asynchronous request synchronously. If it fails, the error is shown and
                // construction continues with whatever Project the shared view model already held.
                var project = TaskHelper.RunSync(() => apiClient.GetProjectDetails(apiContext));
                jalsaBexViewModel.Project = new ProjectDetailModel(project);
            }
            catch (Exception e)
            {
                DisplayUnhandledException(Resources.Error_Unexpected, e); 
            }

            // In Creation mode the details stored on the shared view model by a previous
            // PreparePublish are reused, so earlier selections carry over into the next new issue.
            // Only its project and group checkbox are refreshed. Any other mode, or no stored
            // details, gets a fresh instance.
            if (jalsaBexViewModel.IssueDetailsViewModel != null && EditMode == IssueEditMode.Creation)
            {
                //copy details screen
                jalsaBexViewModel.IssueDetailsViewModel.Project = jalsaBexViewModel.Project;
                IssueDetails = jalsaBexViewModel.IssueDetailsViewModel;
                IssueDetails.UseGroupAsCheckbox = new UseGroupNameAsCheckbox();
            }
            else
            {
                IssueDetails = new IssueDetailsViewModel(jalsaBexViewModel.SelectedHub.Id, jalsaBexViewModel.Project, apiClient, jalsaBexViewModel.FilterOptions.ProjectUsers, editMode);
            }


            SaveViewState = EditMode == IssueEditMode.Creation && jalsaBexViewModel.CurrentUser.UserAddinSettings.IncludeViewpointViewState.Value;

            // Exceptions from the async lambda are caught inside ExecutePublishCommandAsync, so
            // none escape the command.
            PublishCommand = new RelayCommand(async () => await ExecutePublishCommandAsync(), o => CanPublish);

            // Cancels the running publish; IsBusy is checked first, so the token source is not
            // read while no publish is active.
            CancelPublishCommand = new RelayCommand(() =>
            {
                PublishCancelTokenSource.Cancel();
            }, o => IsBusy && !PublishCancelTokenSource.IsCancellationRequested);

            ClearAllIssueDetailsCommand = new RelayCommand(ClearAllIssueDetails);
        }

        private void ClearAllIssueDetails()
        {
            IssueDetails.ClearAllSelectedValues();
        }

        /// <summary>
        /// Asks the subclass for the issues to send, with the progress reporter, and hands them,
        /// the expected count, the reporter and the cancellation token to an IssuePublisher.
        /// </summary>
        protected virtual async Task<List<IssueModificationSummary>> PublishIssues()
        {
            var publisher = new IssuePublisher(apiClient, apiContextFactory);

            var issues = GetIssuesToPublish(ProgressViewModel.ReportProgress);
            // Creation mode shows the create-issue progress title; every other mode shows the
            // update title.
            string issueMultiPublishStep = EditMode == IssueEditMode.Creation
                ? Resources.Progress_CreateIssue_Title
                : Resources.Progress_UpdateIssue_Title;

            return await publisher.PublishIssues(issues, IssuesToCreateCount, ProgressViewModel.ReportProgress, PublishCancelTokenSource.Token, issueMultiPublishStep);
        }

        /// <summary>
        /// A change to IsModified also raises IsValid and asks WPF's CommandManager to requery
        /// CanExecute, so the Publish button enables or disables at once.
        /// </summary>
        protected override void OnPropertyChanged(string property = "")
        {
            base.OnPropertyChanged(property);
            if (property == nameof(IsModified))
            {
                base.OnPropertyChanged(nameof(IsValid));
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Maps the current selections into a full creation input, including Source. Unselected
        /// items become null ids, entity ids that are null become their type's default through
        /// GetValueOrDefault, and the due date is converted to UTC.
        /// </summary>
        protected IssueSummaryInputFull CreateIssueFromIssueDetails()
        {
            var newIssue = new IssueSummaryInputFull
            {
                AssignedToUserId = IssueDetails.SelectedFrontEndUser?.Id,
                Group = IssueDetails.Group,
                PriorityId = IssueDetails.SelectedPriority?.Id,
                StatusId = IssueDetails.SelectedStatus?.Id,
                ProjectPhaseId = IssueDetails.SelectedProjectPhase?.Id,
                ProjectZoneId = IssueDetails.SelectedProjectZone?.Id,
                TypeId = IssueDetails.SelectedType?.Id,
                Confidentiality = new IssueConfidentialityInput
                {
                    TeamIds = IssueDetails.SelectedTeams.Select(lvm => lvm.Id).ToList()
                },
                Disciplines = IssueDetails.SelectedDisciplines.Select(l => l.Id).ToList(),
                DueDate = IssueDetails.SelectedDueDate?.ToUniversalTime(),
                NotifyList = new IssueNotifyListInput
                {
                    TeamsToNotify = IssueDetails.SelectedNotifiableEntities.OfType<ProjectTeamModel>().Select(x => x.Id.GetValueOrDefault()).ToList(),
                    UsersToNotify = IssueDetails.SelectedNotifiableEntities.OfType<FrontEndUserModel>().Select(x => x.Id.GetValueOrDefault()).ToList()
                },
                CustomAttributes = IssueDetails.IssueProjectAttributes.Select(x => x.ToApiIssueProjectAttribute()).ToList(),
                Source = Source,
                IsRestricted = IssueDetails.IsRestricted
            };

            // Writes the assignee id again only when the selected user has an id; the same value
            // was already set in the initializer.
            if (IssueDetails.SelectedFrontEndUser?.Id != null)
            {
                newIssue.AssignedToUserId = IssueDetails.SelectedFrontEndUser.Id;
            }

            return newIssue;
        }

        /// <summary>
        /// Same mapping as CreateIssueFromIssueDetails but produces an update input, so Source is
        /// not included.
        /// </summary>
        protected IssueSummaryUpdateInput CreateIssueFromIssueDetailsUpdate()
        {
            var newIssue = new IssueSummaryUpdateInput
            {
                AssignedToUserId = IssueDetails.SelectedFrontEndUser?.Id,
                Group = IssueDetails.Group,
                PriorityId = IssueDetails.SelectedPriority?.Id,
                StatusId = IssueDetails.SelectedStatus?.Id,
                ProjectPhaseId = IssueDetails.SelectedProjectPhase?.Id,
                ProjectZoneId = IssueDetails.SelectedProjectZone?.Id,
                TypeId = IssueDetails.SelectedType?.Id,
                Confidentiality = new IssueConfidentialityInput
                {
                    TeamIds = IssueDetails.SelectedTeams.Select(lvm => lvm.Id).ToList()
                },
                Disciplines = IssueDetails.SelectedDisciplines.Select(l => l.Id).ToList(),
                DueDate = IssueDetails.SelectedDueDate?.ToUniversalTime(),
                NotifyList = new IssueNotifyListInput
                {
                    TeamsToNotify = IssueDetails.SelectedNotifiableEntities.OfType<ProjectTeamModel>().Select(x => x.Id.GetValueOrDefault()).ToList(),
                    UsersToNotify = IssueDetails.SelectedNotifiableEntities.OfType<FrontEndUserModel>().Select(x => x.Id.GetValueOrDefault()).ToList()
                },
                CustomAttributes = IssueDetails.IssueProjectAttributes.Select(x => x.ToApiIssueProjectAttribute()).ToList(),
                IsRestricted = IssueDetails.IsRestricted
            };

            if (IssueDetails.SelectedFrontEndUser?.Id != null)
            {
                newIssue.AssignedToUserId = IssueDetails.SelectedFrontEndUser.Id;
            }

            return newIssue;
        }

        /// <summary>
        /// Same mapping again into the summary input shape, also without Source.
        /// </summary>
        protected IssueSummaryInput CreateIssueSummaryFromIssueDetails()
        {
            var newIssue = new IssueSummaryInput
            {
                AssignedToUserId = IssueDetails.SelectedFrontEndUser?.Id,
                Group = IssueDetails.Group,
                PriorityId = IssueDetails.SelectedPriority?.Id,
                StatusId = IssueDetails.SelectedStatus?.Id,
                ProjectPhaseId = IssueDetails.SelectedProjectPhase?.Id,
                ProjectZoneId = IssueDetails.SelectedProjectZone?.Id,
                TypeId = IssueDetails.SelectedType?.Id,
                Confidentiality = new IssueConfidentialityInput
                {
                    TeamIds = IssueDetails.SelectedTeams.Select(lvm => lvm.Id).ToList()
                },
                Disciplines = IssueDetails.SelectedDisciplines.Select(l => l.Id).ToList(),
                DueDate = IssueDetails.SelectedDueDate?.ToUniversalTime(),
                NotifyList = new IssueNotifyListInput
                {
                    TeamsToNotify = IssueDetails.SelectedNotifiableEntities.OfType<ProjectTeamModel>().Select(x => x.Id.GetValueOrDefault()).ToList(),
                    UsersToNotify = IssueDetails.SelectedNotifiableEntities.OfType<FrontEndUserModel>().Select(x => x.Id.GetValueOrDefault()).ToList()
                },
                CustomAttributes = IssueDetails.IssueProjectAttributes.Select(x => x.ToApiIssueProjectAttribute()).ToList(),
                IsRestricted = IssueDetails.IsRestricted
            };

            if (IssueDetails.SelectedFrontEndUser?.Id != null)
            {
                newIssue.AssignedToUserId = IssueDetails.SelectedFrontEndUser.Id;
            }

            return newIssue;
        }

        /// <summary>
        /// Order matters: the token source must exist before ProgressViewModel, which receives it,
        /// and before IsBusy turns on and enables the cancel command.
        /// </summary>
        protected virtual void PreparePublish()
        {
            PublishCancelTokenSource = new CancellationTokenSource();
            ProgressViewModel = new ProgressViewModel(PublishCancelTokenSource)
            {
                CurrentStep = Resources.Progress_PreparingStep
            };
            IsBusy = true;

            IssuesToCreateCount = GetIssuesToCreateCount();

            // Storing the details on the shared view model is what lets the next Creation dialog's
            // constructor pick up these selections.
            if (EditMode == IssueEditMode.Creation)
            {
                JalsaBexViewModel.IssueDetailsViewModel = IssueDetails;
            }
        }

        /// <summary>
        /// Supplies the issues to publish; it receives the progress reporter so the subclass can
        /// report its own preparation steps.
        /// </summary>
        protected abstract IEnumerable<IssueCreationDto> GetIssuesToPublish(IProgress<ReportProgress> reportProgress);

        /// <summary>
        /// Translates failures into messages: a forbidden response shows the hub issue-limit
        /// notice, a 404 reports that the issue is unavailable, and anything else is shown as an
        /// unexpected error.
        /// </summary>
        private async Task ExecutePublishCommandAsync()
        {
            try
            {
                // Passes true so the issue list is refreshed after publishing; the result may be
                // null, see PublishAsync.
                OnIssuesPublished(await PublishAsync(true));
            }
            catch (ApiRequestForbiddenException)
            {
                OnShowMessage(new ShowMessageEventArgs(Resources.Error_HubIssueLimitReached, null, MessageType.Information, MessageButton.OK, 200));
            }
            catch (ApiException e) when(e.Response.StatusCode == HttpStatusCode.NotFound)
            {
                DisplayUnhandledException(Resources.IssueNotAvailable, e);
            }
            catch (Exception e)
            {
                DisplayUnhandledException(Resources.Error_Unexpected, e);
            }
        }

        /// <summary>
        /// Returns the publisher's summaries, or null when permissions changed since login. Any
        /// other exception propagates only after the finally block has disposed the token source,
        /// cleared IsBusy, optionally refreshed the filter and set DialogResult to true, which
        /// happens on failure too.
        /// </summary>
        protected async Task<List<IssueModificationSummary>> PublishAsync(bool refreshIssuesAfterPublish)
        {
            PreparePublish();

            try
            {
                // The progress UI context is disposed when the try block exits, before the finally
                // block runs.
                using var childProgressUiCtx = StartProgressWorkerUiContext(ProgressViewModel);
                // DialogResult is cleared while publishing runs; the finally block sets it to
                // true.
                DialogResult = null;
                return await PublishIssues();
            }
            catch (PermissionsChangedException)
            {
                OnShowMessage(new ShowMessageEventArgs(Resources.Error_PermissionsRestrictedSinceLogin, Resources.Title_PermissionError, MessageType.Error, MessageButton.OK, 200));
                return null;
            }
            finally
            {
                PublishCancelTokenSource.Dispose();
                PublishCancelTokenSource = null;

                IsBusy = false;

                if (refreshIssuesAfterPublish)
                {
                    // Runs the main view model's refresh filter command so the issue list reflects
                    // what was just published.
                    JalsaBexViewModel.RefreshFilterCommand.Execute(null);
                }

                DialogResult = true;
            }
        }

        /// <summary>
        /// Called once per publish, from PreparePublish, before any issue is built.
        /// </summary>
        protected abstract int GetIssuesToCreateCount();

        /// <summary>
        /// Hook for subclasses after a command-driven publish; it receives null when the
        /// permissions-changed path was taken.
        /// </summary>
        protected virtual void OnIssuesPublished(List<IssueModificationSummary> publishedIssues)
        {
        }
    }
}
