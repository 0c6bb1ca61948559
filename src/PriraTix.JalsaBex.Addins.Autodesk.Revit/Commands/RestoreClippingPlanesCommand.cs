/*
 * Puts the section box saved in an issue's current viewpoint back onto the active 3D view. The
 * relay command enables itself only when the active view is a View3D and the viewpoint's view
 * state uses the Box clip mode. On invocation that check runs again, and the work is queued on the
 * external event handler. The queued operation checks a third time before it runs, because the
 * active view or selected viewpoint can change between queuing and execution.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using JalsaBex.Common.Guards;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Commands
{
    public class RestoreClippingPlanesCommand : RevitApplicationCommand
    {
        public RestoreClippingPlanesCommand(UIApplication uiApplication, JalsaBexViewModel mainWindowViewModel, ExternalEventHandler externalEventHandler) : base(uiApplication, mainWindowViewModel, externalEventHandler)
        {
            Command = new RelayCommand<IssueViewModel>(InvokeRestoreClippingPlanes, CanRestoreClippingPlanes);
        }

        private bool CanRestoreClippingPlanes(IssueViewModel issueVm)
        {
            if (IsActiveView3D())
            {
                // The null-conditional chain makes a missing issue, viewpoint or view state
                // disable the command instead of throwing; only Box mode carries a section box to
                // restore.
                return issueVm?.CurrentViewpoint?.Viewpoint?.ViewState is not null && issueVm.CurrentViewpoint.Viewpoint.ViewState.ClipMode == PriraTix.JalsaBex.Data.ExternalServiceObjects.ViewpointClipMode.Box;
            }

            return false;
        }

        private void InvokeRestoreClippingPlanes(IssueViewModel issueVm)
        {
            if (CanRestoreClippingPlanes(issueVm))
            {
                ExternalEventHandler.EnqueueOperation((uiApp) => { RestoreClippingPlanes(uiApp, issueVm); });
            }
        }

        private void RestoreClippingPlanes(UIApplication uiApp, IssueViewModel issueVm)
        {
            var activeView = uiApp.ActiveUIDocument.ActiveView;
            if (CanRestoreClippingPlanes(issueVm))
            {
                var viewpointVm = issueVm.CurrentViewpoint;
                // The cast to View3D relies on the check just above, which returned true only when
                // the active view was a View3D.
                RevitHelpers.RestoreSectionBoxModel(uiApp.ActiveUIDocument.Document, (View3D)activeView, viewpointVm.Viewpoint.ViewState.SectionBox);
            }

        }
    }
}
