/*
 * Defines the command that reapplies a viewpoint's saved clipping to the active document. It
 * restores a section box when the clip mode is SectionBox, or clip planes when it is ClipPlanes.
 * CanExecute requires a view state whose clip mode, with null counted as None, is not None.
 */
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using Application = Autodesk.Navisworks.Api.Application;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Commands
{
    /// <summary>
    /// Command Class for restoring the clipping planes.
    /// </summary>
    public class RestoreClippingPlanesCommand : NavisworksApplicationCommand
    {
        public RestoreClippingPlanesCommand(JalsaBexViewModel viewModel, OperationQueueManager operationQueueManager)
            : base(viewModel, operationQueueManager, null)
        {
            this.Command = new RelayCommand<ViewpointViewModel>(this.RestoreClippingPlanes, CanRestoreSectionBox);
        }

        #region CanExecute functions

        private void RestoreClippingPlanes(ViewpointViewModel viewpointVm)
        {
            // Guards against a direct call with a null viewpoint, a missing view state or no clip
            // mode.
            if (!CanRestoreSectionBox(viewpointVm) || viewpointVm.Viewpoint?.ViewState == null)
            {
                return;
            }

            // A null ClipMode maps to None, which matches no case, so nothing is restored; any
            // other mode value also falls through untouched.
            switch (viewpointVm.Viewpoint?.ViewState?.ClipMode ?? Data.ExternalServiceObjects.ViewpointClipMode.None)
            {
                case Data.ExternalServiceObjects.ViewpointClipMode.SectionBox:
                    NavisworksHelpers.RestoreSectionBoxModel(Application.ActiveDocument, viewpointVm.Viewpoint.ViewState.SectionBox);
                    break;
                case Data.ExternalServiceObjects.ViewpointClipMode.ClipPlanes:
                    NavisworksHelpers.RestoreClipPlanesModel(Application.ActiveDocument, viewpointVm.Viewpoint.ViewState.ClipPlanes);
                    break;
            }
        }

        private static bool CanRestoreSectionBox(ViewpointViewModel obj)
        {
            return obj?.Viewpoint?.ViewState != null && (obj.Viewpoint.ViewState.ClipMode ?? Data.ExternalServiceObjects.ViewpointClipMode.None) != Data.ExternalServiceObjects.ViewpointClipMode.None;
        }

        #endregion CanExecute functions
    }
}
