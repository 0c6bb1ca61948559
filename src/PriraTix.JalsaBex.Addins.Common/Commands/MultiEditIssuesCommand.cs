/*
 * Opens the multi-edit window for the issues currently selected in the root view model. CanExecute
 * requires at least one selected issue, no loading, a selected project and edit permission.
 * Execute queues the work on the dispatcher at ContextIdle priority. The queued work rejects more
 * than 250 selected issues with an information message. Otherwise it builds an
 * IssueDetailsViewModel in multiple-edition mode and shows the window modally.
 */
using System.Linq;
using System.Windows.Threading;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Properties;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Addins.Common.Views;
namespace PriraTix.JalsaBex.Addins.Common.Commands
{
    public class MultiEditIssuesCommand : CommandBase<object>
    {
        private const int MAX_MULTI_EDIT_ISSUE_COUNT = 250;

        private readonly IDialogService dialogService;
        private readonly Dispatcher dispatcher;
        private readonly IPermissionService permissionService;

        public MultiEditIssuesCommand(
            JalsaBexViewModel viewModel,
            IDialogService dialogService,
            Dispatcher dispatcher,
            IPermissionService permissionService)
            : base(viewModel)
        {
            this.dialogService = dialogService;
            this.dispatcher = dispatcher;
            this.permissionService = permissionService;
        }

        protected override bool CanExecute(object obj)
        {
            var cancreate = ViewModel.Loading != true && ViewModel.SelectedProject != null;

            // This check runs before the permission service is called, so an empty selection
            // returns false without asking it.
            if (ViewModel.Issues.Any(x => x.IsSelected) == false)
                return false;


            if (cancreate && permissionService.CanEditIssue())
            {
                return true;
            }
            return false;
        }

        protected override void Execute(object obj)
        {
            // BeginInvoke returns at once. The window opens only after the dispatcher has done its
            // higher-priority pending work.
            dispatcher.BeginInvoke(new Action(() =>
            {
                InternalExecute();
            }), DispatcherPriority.ContextIdle);
        }

        private void InternalExecute()
        {
            // Validate max issues
            var issueCount = ViewModel.Issues.Count(x => x.IsSelected);
            // The count is taken when the queued work runs, not when the command was invoked.
            // Example: 250 selected issues open the window, and 251 show the message instead.
            if (issueCount > MAX_MULTI_EDIT_ISSUE_COUNT)
            {
                var message = Resources.Issues_MultiEdit_Max_Validation;
                var settings = new ShowMessageEventArgs(message,
                    Resources.MultiEditSelectedIssues,
                    MessageType.Information,
                    MessageButton.OK,
                    200);

                dialogService.ShowModalMessage(settings);
                return;
            }

            var window = CreateMultiEditWindow();
            window.ShowDialog();
        }

        private MultiEditIssuesWindow CreateMultiEditWindow()
        {
            // The root view model's ApiClient must be an IJalsaBexApiClient, or the cast throws
            // InvalidCastException.
            var issueDetails = new IssueDetailsViewModel(ViewModel.SelectedHub.Id,
                ViewModel.Project!,
                (IJalsaBexApiClient)ViewModel.ApiClient,
                ViewModel.FilterOptions.ProjectUsers,
                IssueEditMode.MultipleEdition);
            var viewModel = new MultiEditIssuesViewModel(ViewModel, issueDetails);

            var multiEditWindow = new MultiEditIssuesWindow(viewModel);
            // The view model closes its window through CloseAction without holding a reference to
            // the window type.
            viewModel.CloseAction = () =>
            {
                multiEditWindow.Close();
            };

            return multiEditWindow;
        }
    }
}
