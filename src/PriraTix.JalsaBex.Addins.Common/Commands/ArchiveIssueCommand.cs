/*
 * Archives a single saved issue after the user confirms. Execute shows a Yes/No warning and starts
 * the view model's archive task without awaiting it. It attaches a continuation that runs only on
 * failure and shows a not-available message for a 404 or an unexpected-error message otherwise.
 * The selection state is cleared right after the task starts, whether or not it later succeeds.
 */
using System;
using System.Net;
using PriraTix.JalsaBex.Addins.Common.Exceptions;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Properties;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Common.Commands
{
  public class ArchiveIssueCommand : IssueCommandBase
  {
    private readonly IDialogService dialogService;
    private readonly IPermissionService permissionService;

    public ArchiveIssueCommand(JalsaBexViewModel viewModel, IPermissionService permissionService, IDialogService dialogService) : base(viewModel)
    {
      this.permissionService = permissionService;
      this.dialogService = dialogService;
    }

    protected override bool CanExecute(IssueViewModel issueVm)
    {
      // Unsaved issues (Id of zero or less) cannot be archived, and a project must be selected
      // before permission is consulted.
      if (issueVm == null || issueVm.Issue.Id <= 0 || !base.CanExecute(issueVm))
      {
        return false;
      }

      if (ViewModel.SelectedProject == null)
      {
        return false;
      }

      return permissionService.CanArchiveIssue();
    }

    protected override void Execute(IssueViewModel issueVm)
    {
      var args = new ShowMessageEventArgs(
        Resources.Issue_Archive_ConfirmationMessage,
        Resources.Issue_Archive_ConfirmationTitle,
        MessageType.Warning,
        MessageButton.YesNo);

      dialogService.ShowModalMessage(args);

      // Only an explicit No cancels; any other result proceeds to archive.
      if (args.Result == MessageResult.No)
      {
        return;
      }

      ViewModel.ArchiveIssue(issueVm.Issue.Id)
        .ContinueWith(
          t => t.Exception?.Handle(ex =>
          {
            if (ex is ApiException apiException && apiException.Response.StatusCode == HttpStatusCode.NotFound)
            {
              dialogService.DisplayUnhandledException(Resources.IssueNotAvailable, t.Exception.InnerException);
            }
            else
            {
              dialogService.DisplayUnhandledException(Resources.Error_Unexpected, t.Exception.InnerException);
            }
            // Returning true marks each inner exception as handled, so the faulted task's
            // exception is not rethrown.
            return true;
          }),
          System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);

      ViewModel.AreAllIssuesSelected = false;
      ViewModel.SelectedIssuesCount = 0;
    }
  }
}
