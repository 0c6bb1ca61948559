/*
 * Archives every issue selected in the list with one request after confirmation. Execute refuses
 * selections above 250 with an information message. Otherwise it asks for Yes/No confirmation,
 * collects the IDs of every listed issue whose IsSelected flag is set, and hands them to the view
 * model's bulk archive inside TaskHelper.RunTaskWithCurrentCulture.
 */
using System;
using System.Linq;
using PriraTix.JalsaBex.Addins.Common.Exceptions;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Properties;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using JalsaBex.Common.Threading;
using JalsaBex.Common.WebAPI.Models.Model.v3.Issue;

namespace PriraTix.JalsaBex.Addins.Common.Commands
{
  public class BulkArchiveIssueCommand : IssueCommandBase
  {
    private readonly IDialogService dialogService;
    private readonly IPermissionService permissionService;
    private const int MAX_BULK_ARCHIVE_ISSUE_COUNT = 250;

    public BulkArchiveIssueCommand(JalsaBexViewModel viewModel, IPermissionService permissionService, IDialogService dialogService) : base(viewModel)
    {
      this.permissionService = permissionService;
      this.dialogService = dialogService;
    }

    /// <summary>
    /// Ignores its argument: enabled when the list is not loading, a project is selected, at least
    /// one listed issue is selected and the permission service allows archiving.
    /// </summary>
    protected override bool CanExecute(IssueViewModel issueVm)
    {
      if (!ViewModel.Loading && ViewModel.SelectedProject != null && ViewModel.Issues.Any(x => x.IsSelected))
      {
        return permissionService.CanArchiveIssue();
      }

      return false;
    }

    protected override void Execute(IssueViewModel issueVm)
    {
      ShowMessageEventArgs args;

      // With one selected issue the single-issue wording is used; with, say, 3 the bulk message is
      // formatted with the count 3.
      var confirmationMessage = ViewModel.SelectedIssuesCount == 1 ? Resources.Issue_Archive_ConfirmationMessage : string.Format(Resources.Issue_BulkArchive_ConfirmationMessage, ViewModel.SelectedIssuesCount);
      // For example, 251 selected issues stop here with the limit message and no request; exactly
      // 250 still proceed to confirmation.
      if (ViewModel.SelectedIssuesCount > MAX_BULK_ARCHIVE_ISSUE_COUNT)
      {
        args = new ShowMessageEventArgs(
          Resources.Issues_BulkArchive_Max_Validation,
          Resources.BulkArchiveSelectedIssues,
          MessageType.Information,
          MessageButton.OK);
        dialogService.ShowModalMessage(args);
        return;
      }

      args = new ShowMessageEventArgs(
        confirmationMessage,
        Resources.Issue_Archive_ConfirmationTitle,
        MessageType.Warning,
        MessageButton.YesNo);

      dialogService.ShowModalMessage(args);

      if (args.Result == MessageResult.No)
      {
        return;
      }

      var issueArchiveModel = new IssuePatchArchiveIssues
      {
        IssuesIds = ViewModel.Issues.Where(x => x.IsSelected).Select(x => x.Issue.Id).ToArray()
      };

      try
      {
        TaskHelper.RunTaskWithCurrentCulture(() => { ViewModel.BulkArchiveIssues(issueArchiveModel); });
      }
      catch (Exception ex)
      {
        // An exception reaching here is shown with the issue-not-available text, and its inner
        // exception is passed to the dialog.
        dialogService.DisplayUnhandledException(Resources.IssueNotAvailable, ex.InnerException);
      }
    }
  }
}
