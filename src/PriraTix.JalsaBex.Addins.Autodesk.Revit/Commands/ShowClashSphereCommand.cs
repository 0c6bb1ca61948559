/*
 * Shows the clash sphere of one issue that has a clash. The command is enabled only in a 3D view,
 * and the work is queued on the external event handler after the perspective guard passes.
 */
using Autodesk.Revit.UI;
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Commands
{
    public class ShowClashSphereCommand : RevitApplicationCommand
    {
        public ShowClashSphereCommand(UIApplication uiApplication, JalsaBexViewModel mainWindowViewModel, ExternalEventHandler externalEventHandler) : base(uiApplication,
            mainWindowViewModel, externalEventHandler)
        {
            Command = new RelayCommand<IssueViewModel>(InvokeShowClashSphere, CanShowClashSphere);
        }

        private bool CanShowClashSphere(IssueViewModel obj)
        {
            // A null issue or one without a clash disables the command before HasClash could
            // throw.
            return IsActiveView3D() && obj is not null && obj.HasClash;
        }

        private void InvokeShowClashSphere(IssueViewModel obj)
        {
            // VerifyIfInPerspectiveView returns true when it blocks, so queuing happens only when
            // it returns false.
            if (VerifyIfInPerspectiveView() == false)
            {
                ExternalEventHandler.EnqueueOperation((uiApp) => { ShowClashSphere(uiApp, obj); });
            }
        }

        /// <summary>
        /// Static, so the queued lambda depends only on the UI application and issue it receives,
        /// not on this command's state.
        /// </summary>
        private static void ShowClashSphere(UIApplication uiApp, IssueViewModel issueVm)
        {
            ClashSphereVisibilityHelper.ShowClashSphere(uiApp, issueVm);
        }
    }
}
