/*
 * Defines the per-issue command that hides one issue's clash marker. It hides an overlay pinpoint,
 * or, when billboards are off, calls the view model's hide-clash-sphere command. It can execute
 * only for a non-null issue whose HasClash is true.
 */
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Overlays;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Utils;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Commands
{
    internal class HideClashPinpointCommand : NavisworksClashApplicationCommand
    {
        public HideClashPinpointCommand(JalsaBexViewModel viewModel, OperationQueueManager operationQueueManager, INavisworksVisibleClashSphere visibleClashSpheres)
        : base(viewModel, operationQueueManager, null, visibleClashSpheres)
        {
            this.Command = new RelayCommand<IssueViewModel>(this.HideClashPinpoint, this.CanHideClashPinpoints);
        }

        private bool CanHideClashPinpoints(IssueViewModel issueVm)
        {
            return issueVm?.HasClash == true;
        }

        private void HideClashPinpoint(IssueViewModel issueVm)
        {
            // CurrentUser and its settings are read without a null check, so a signed-in user with
            // settings must exist when this runs.
            if (this.ViewModel.CurrentUser.UserAddinSettings.ShowClashSpheresAsBillboardsInsteadOfSpheres)
            {
                OverlayRenderManager.Instance.HideClashPinpoint(issueVm);
            }
            else
            {
                this.ViewModel.HideClashSphereCommand.Execute(issueVm);
            }
        }
    }
}
