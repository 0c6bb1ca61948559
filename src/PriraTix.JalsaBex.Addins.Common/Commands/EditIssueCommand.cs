/*
 * Opens the issue details window as a modal dialog for one issue. CanExecute adds a positive-id
 * check to the base loading and project checks. Execute finds the matching issue in the root view
 * model's Issues list, wraps it in an EditIssueViewModel and shows an IssueInformationWindow. An
 * API 404 shows an "issue not available" message. Any other failure is unwrapped, logged and shown
 * as an unexpected error.
 */
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using PriraTix.JalsaBex.Addins.Common.Exceptions;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.Utils;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Addins.Common.Views;
using log4net;
using System.Net;
using System.Windows;
using System.Windows.Threading;
using PriraTix.JalsaBex.Addins.Common.Properties;
using PriraTix.JalsaBex.Data.Exceptions;
using Unity;

namespace PriraTix.JalsaBex.Addins.Common.Commands
{
    public class EditIssueCommand : IssueCommandBase
    {
        private readonly IJalsaBexApiClient apiClient;
        private readonly IApiContextFactory apiContextFactory;
        private readonly IDialogService dialogService;
        private readonly IPermissionService permissionService;
        private static readonly ILog Logger = LogManager.GetLogger(typeof(EditIssueCommand));

        public EditIssueCommand(JalsaBexViewModel viewModel,
            IJalsaBexApiClient apiClient,
            IApiContextFactory apiContextFactory,
            IDialogService dialogService,
            IPermissionService permissionService) : base(viewModel)
        {
            this.apiClient = apiClient;
            this.apiContextFactory = apiContextFactory;
            this.dialogService = dialogService;
            this.permissionService = permissionService;
        }

        protected override bool CanExecute(IssueViewModel issueVm)
        {
            // issueVm is null-checked before anything reads it; issues with an id of zero or below
            // are rejected.
            if (issueVm == null || issueVm.Issue.Id <= 0 || !base.CanExecute(issueVm))
                return false;

            if (ViewModel.SelectedProject == null)
                return false;

            return true;
        }

        protected override void Execute(IssueViewModel issueVm)
        {
            if (!Dispatcher.CurrentDispatcher.CheckAccess())
            {
                Dispatcher.CurrentDispatcher.Invoke(() =>
                {
                    Execute(issueVm);
                });
                return;
            }

            try
            {
                var issueId = issueVm.Issue.Id;
                if (issueId <= 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(issueVm));
                }

                // Uses the instance from the shared Issues list, not the one passed in, so edits
                // act on the listed issue. If the issue is missing, IssueNotFoundException is
                // raised and handled by the general catch below.
                var localIssue = ViewModel.Issues.FirstOrDefault(x => x.Issue.Id == issueId);
                if (localIssue == null)
                {
                    throw new IssueNotFoundException();
                }

                var viewModel = new EditIssueViewModel(localIssue, ViewModel, apiClient, apiContextFactory, permissionService);

                var window = CreateIssueInformationWindow(viewModel);
                // ShowDialog blocks until the window closes, so Execute does not return while the
                // dialog is open.
                window.ShowDialog();
            }
            catch (ApiException ex) when (ex.Response.StatusCode == HttpStatusCode.NotFound)
            {
                // A 404 from the API means the issue no longer exists on the server.
                dialogService.DisplayUnhandledException(Resources.IssueNotAvailable, ex);
            }
            catch (Exception exception)
            {
                // The unwrapped exception is the one shown to the user. When it differs from the
                // caught one, both are logged.
                var unwrapped = ExceptionHelper.Unwrap(exception);
                Logger.Error($"Failed to open issue details window for issue id '{issueVm?.Issue?.Id}'.", exception);
                if (!ReferenceEquals(unwrapped, exception))
                {
                    Logger.Error($"Unwrapped issue details exception for issue id '{issueVm?.Issue?.Id}'.", unwrapped);
                }
                dialogService.DisplayUnhandledException(Resources.Error_Unexpected, unwrapped);
            }
        }

        private static IssueInformationWindow CreateIssueInformationWindow(IssueInformationViewModel viewModel)
        {
            var windowManager = IocContainer.Instance.Resolve<IWindowManager>();
            // The window is created through the IWindowManager resolved from the container, which
            // receives the view model.
            var window = windowManager.CreateWindowInstance<IssueInformationWindow>(viewModel);

            // Hiding closes this window outright after removing its chrome.
            window.HideWindow += (sender, args) =>
            {
                var issueWindow = (Window)sender;
                issueWindow.WindowStyle = WindowStyle.None;
                issueWindow.Close();
            };

            // Restoring builds a fresh window around the same view model, so edits held in the
            // view model survive a hide and restore. Each new window gets these handlers again
            // through the recursive call.
            window.RestoreWindow += (sender, args) =>
            {
                CreateIssueInformationWindow(viewModel).ShowDialog();
            };

            return window;
        }
    }
}
