/*
 * Defines the command that hides every clash marker. It chooses between the overlay pinpoints and
 * the 3D clash spheres according to the current user's billboard setting. It is enabled when the
 * issue list is available and a document is open. The sphere case is handed to the view model's
 * own hide-all-spheres command.
 */
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Overlays;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Utils;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Commands
{
    internal class HideAllClashPinpointsCommand : NavisworksClashApplicationCommand
    {
        public HideAllClashPinpointsCommand(JalsaBexViewModel viewModel, OperationQueueManager operationQueueManager, INavisworksVisibleClashSphere visibleClashSpheres)
        : base(viewModel, operationQueueManager, null, visibleClashSpheres)
        {
            this.Command = new RelayCommand(this.HideAllClashPinpoints, this.CanHideAllClashPinpoints);
        }

        private bool CanHideAllClashPinpoints(object obj)
        {
            return this.IsIssuesListAvailable() && this.HasDocumentOpened();
        }

        private void HideAllClashPinpoints()
        {
            // With no signed-in user the settings cannot be read, so nothing is hidden.
            if (this.ViewModel.CurrentUser == null)
            {
                return;
            }

            if (this.ViewModel.CurrentUser.UserAddinSettings.ShowClashSpheresAsBillboardsInsteadOfSpheres)
            {
                OverlayRenderManager.Instance.HideAllClashPinpoints();
            }
            else
            {
                this.ViewModel.HideAllClashSpheresCommand.Execute(null);
            }
        }
    }
}
