/*
 * Replaces an issue's current viewpoint with one captured from the active model view. While
 * running it shows a busy indicator, which ends when the token from BeginExecuteCommand is
 * disposed. It captures a snapshot, the camera, the selected elements and, if the user setting
 * asks for it, the view state. The new viewpoint reuses the current viewpoint's id and is sent to
 * the API. Pending local changes are applied only after the API call succeeds. The viewer's
 * current viewpoint is then swapped for one built from the server's reply. A 404 shows "issue not
 * available"; other failures show an unexpected error.
 */
using System.Net;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using PriraTix.JalsaBex.Addins.Common.Exceptions;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Addins.Common.Properties;

namespace PriraTix.JalsaBex.Addins.Common.Commands
{
    public class UpdateActiveViewpointCommand : IssueCommandBase
    {
        private readonly IJalsaBexApiClient apiClient;
        private readonly ICurrentUserProvider currentUserProvider;
        private readonly IModelInformationProvider modelInformationProvider;
        private readonly IApiContextFactory apiContextFactory;
        private readonly IDialogService dialogService;

        public UpdateActiveViewpointCommand(JalsaBexViewModel viewModel,
            IJalsaBexApiClient apiClient,
            ICurrentProjectAndHubContextProvider projectAndHubContextProvider,
            ICurrentUserProvider currentUserProvider,
            IModelInformationProvider modelInformationProvider,
            IApiContextFactory apiContextFactory,
            IDialogService dialogService)
            : base(viewModel)
        {
            this.apiClient = apiClient;
            this.currentUserProvider = currentUserProvider;
            this.modelInformationProvider = modelInformationProvider;
            this.apiContextFactory = apiContextFactory;
            this.dialogService = dialogService;
        }

        protected override bool CanExecute(IssueViewModel issueVm)
        {
            // Also requires an existing current viewpoint, since its id is reused, and a provider
            // that can build a viewpoint from the active view.
            return base.CanExecute(issueVm) && issueVm.CurrentViewpoint != null && ViewModel.ModelInformationProvider.CanCreateViewpointFromActiveView;
        }

        /// <summary>
        /// Callers of ICommand.Execute get no task to await. Failures in the awaited calls are
        /// therefore handled only by the catch blocks here.
        /// </summary>
        protected override async void Execute(IssueViewModel issueVm)
        {
            try
            {
                // The using block disposes the token on every exit, exceptions included, so the
                // busy indicator ends before the catch blocks show a dialog.
                using (var cleanup = ViewModel.BeginExecuteCommand(Resources.BusyIndicator_UpdatingViewpoint))
                {
                    var requestedInformation = new ModelViewInformationRequested()
                        .IncludeSnapshotAndCameraInformation(true)
                        .IncludeSelectedElements();

                    // The user setting must have a value, or reading .Value throws
                    // InvalidOperationException, which is handled by the general catch.
                    requestedInformation.ViewStateRequested = currentUserProvider.CurrentUser.UserAddinSettings.IncludeViewpointViewState.Value;

                    var newViewpoint =
                        await modelInformationProvider.BuildViewpointFromActiveViewAsync(requestedInformation);

                    // Carrying over the existing id makes the API update the current viewpoint
                    // rather than create one. Id.Value below reads this copied id.
                    newViewpoint.Viewpoint.Id = issueVm.CurrentViewpoint.Viewpoint.Id;

                    ViewpointUpdateDto dto = new ViewpointUpdateDto
                    {
                        ViewpointId = newViewpoint.Viewpoint.Id.Value,
                        Viewpoint = newViewpoint.PendingUpdateData.ToViewpointInput(),
                        ViewpointSnapshot = newViewpoint.PendingUpdateData.SnapshotBytes
                    };

                    // The request context is scoped to the issue by its id.
                    var viewpointSummary = await apiClient.UpdateViewpoint(apiContextFactory.CreateIssueContext(issueVm.Issue.Id), dto);

                    // Apply the local update only after sync went OK
                    newViewpoint.ApplyChanges();

                    // The replacement is built from the summary the server returned, not from the
                    // locally captured data.
                    issueVm.ViewpointImagesViewerViewModel.ReplaceCurrentViewpoint(new ViewpointViewModel(viewpointSummary, (Issue)issueVm.Issue, issueVm.IssueSummary));
                }
            }
            catch (ApiException ex) when (ex.Response.StatusCode == HttpStatusCode.NotFound)
            {
                dialogService.DisplayUnhandledException(Resources.IssueNotAvailable, ex);
            }
            catch (Exception exception)
            {
                dialogService.DisplayUnhandledException(Resources.Error_Unexpected, exception);
            }
        }
    }
}
