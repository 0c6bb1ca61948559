/*
 * Defines a command that builds a clipping box around the clash pinpoints selected in the overlay.
 * It is enabled only when all of these hold: the issue list is available, a document is open, the
 * user shows clashes as billboards rather than spheres, pinpoints are enabled and some clash
 * pinpoints are selected. Execution re-checks the billboard setting before asking the overlay
 * manager for the box.
 */
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Overlays;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Utils;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Commands
{
    internal class CreateClashPinpointsClippingBoxCommand : NavisworksClashApplicationCommand
    {
        public CreateClashPinpointsClippingBoxCommand(
            JalsaBexViewModel viewModel,
            OperationQueueManager operationQueueManager,
            INavisworksVisibleClashSphere visibleClashSpheres)
            : base(viewModel, operationQueueManager, null, visibleClashSpheres)
        {
            this.Command = new RelayCommand(this.CreateClashPinpointsClippingBox, this.CanCreateClashPinpointsClippingBox);
        }

        private bool CanCreateClashPinpointsClippingBox(object obj)
        {
            // The null-conditional chain ending in ?? false keeps the check false, rather than
            // throwing, while no user or settings are loaded.
            return this.IsIssuesListAvailable()
                   && this.HasDocumentOpened()
                   && (this.ViewModel.CurrentUser?.UserAddinSettings?.ShowClashSpheresAsBillboardsInsteadOfSpheres
                       ?? false)
                   && OverlayRenderManager.Instance.EnablePinpoint
                   && OverlayRenderManager.Instance.AreClashPinpointsSelected();
        }

        private void CreateClashPinpointsClippingBox()
        {
            if (this.ViewModel.CurrentUser.UserAddinSettings.ShowClashSpheresAsBillboardsInsteadOfSpheres)
            {
                OverlayRenderManager.Instance.CreateClipBoxOnPinpointsSelection();
            }
        }
    }
}
