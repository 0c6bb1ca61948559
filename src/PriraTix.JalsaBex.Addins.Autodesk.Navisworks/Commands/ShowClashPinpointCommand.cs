/*
 * Defines the per-issue command that shows one issue's clash marker. It shows an overlay pinpoint
 * when the user prefers billboards and otherwise calls the view model's show-clash-sphere command.
 * It is enabled when a document is open and the issue is non-null with HasClash true.
 */
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Overlays;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Utils;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Commands
{
    internal class ShowClashPinpointCommand : NavisworksClashApplicationCommand
    {
        public ShowClashPinpointCommand(JalsaBexViewModel viewModel, OperationQueueManager operationQueueManager, INavisworksVisibleClashSphere visibleClashSpheres)
        : base(viewModel, operationQueueManager, null, visibleClashSpheres)
        {
            this.Command = new RelayCommand<IssueViewModel>(this.ShowClashPinpoints, this.CanShowClashPinpoint);
        }

        private bool CanShowClashPinpoint(IssueViewModel issueVm)
        {
            return this.HasDocumentOpened() && issueVm?.HasClash == true;
        }

        private void ShowClashPinpoints(IssueViewModel issueVm)
        {
            // CurrentUser and its settings are read without a check, so a signed-in user is needed
            // here.
            if (this.ViewModel.CurrentUser.UserAddinSettings.ShowClashSpheresAsBillboardsInsteadOfSpheres)
            {
                OverlayRenderManager.Instance.ShowClashPinpoint(issueVm);
            }
            else
            {
                this.ViewModel.ShowClashSphereCommand.Execute(issueVm);
            }
        }
    }
}
