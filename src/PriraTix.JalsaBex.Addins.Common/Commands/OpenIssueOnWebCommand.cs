/*
 * Opens an issue's web page in the default browser. It builds the URL from the active
 * environment's base web address, the selected project id, the issue reference number and the hub
 * name, then launches it through the shell. Any failure, including a non-positive issue number, is
 * shown as an unexpected-error dialog. CanExecute is inherited unchanged.
 */
using System.Diagnostics;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Properties;
using PriraTix.JalsaBex.Addins.Common.Utils;
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Common.Commands
{
    public class OpenIssueOnWebCommand : IssueCommandBase
    {
        private readonly IConfigurationProvider configurationProvider;
        private readonly IDialogService dialogService;

        public OpenIssueOnWebCommand(
            IConfigurationProvider configurationProvider,
            JalsaBexViewModel viewModel,
            IDialogService dialogService) : base(viewModel)
        {
            this.configurationProvider = configurationProvider;
            this.dialogService = dialogService;
        }

        protected override void Execute(IssueViewModel issueVm)
        {
            try
            {
                // The URL uses the issue's reference Number, not its Id.
                var issueReferenceNumber = issueVm.Issue.Number;
                if (issueReferenceNumber <= 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(issueVm));
                }

                // Example: project 12 and issue number 7 give the segment "Projects/12/Issues/7".
                var urlSegment = $"Projects/{ViewModel.SelectedProject.Id}/Issues/{issueReferenceNumber}";
                var url = UrlBuildingUtils.BuildWebsiteUrl(configurationProvider.ActiveEnvironment.BaseWebAddress,
                    urlSegment, ViewModel.SelectedHub.Name);

                // UseShellExecute = true makes the OS open the URL with its default handler.
                // Without it, Process.Start would try to run the URL as an executable file.
                Process.Start(new ProcessStartInfo
                {
                    FileName = url,
                    UseShellExecute = true
                });
            }
            catch (Exception exception)
            {
                dialogService.DisplayUnhandledException(Resources.Error_Unexpected, exception);
            }
        }
    }
}
