/*
 * Removes every clash sphere from the Revit model through a queued operation and marks all issues
 * as not showing spheres. The button is enabled only while the issues list is available. A click
 * is refused with a warning when the active view is a perspective view. Otherwise the sphere
 * deletion, the registry reset, the view refresh and the flag reset run in that order inside the
 * operation passed to ExternalEventHandler.
 */
using System.Linq;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PriraTix.JalsaBex.Addins.Common;
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Commands
{
    public class HideAllClashSpheresCommand : RevitApplicationCommand
    {
        public HideAllClashSpheresCommand(UIApplication uiApplication, JalsaBexViewModel mainWindowViewModel, ExternalEventHandler externalEventHandler) : base(uiApplication, mainWindowViewModel, externalEventHandler, Resources.IssueFromActiveViewText)
        {
            Command = new RelayCommand(InvokeHideAllClashSphere, CanHideAllClashSphere);
        }

        private bool CanHideAllClashSphere(object obj)
        {
            return IsIssuesListAvailable();
        }

        private void InvokeHideAllClashSphere()
        {
            // The perspective check runs before anything is queued, so a refused click leaves the
            // model and the issue flags untouched.
            if (RevitHelpers.IsPerspectiveView(UiApplication.ActiveUIDocument.ActiveView))
            {
                MessageBox.Show(Resources.Error_NotAllowedWithPerspectiveViewOpened, Resources.OperationNotAvailable, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            ExternalEventHandler.EnqueueOperation(uiApp => HideAllClashSpheres(uiApp, ViewModel.Issues));
        }

        private static void HideAllClashSpheres(UIApplication uiApp, System.Collections.Generic.IList<IssueViewModel> issues)
        {
            ClashSphereVisibilityHelper.DeleteAllSpheres(uiApp);
            // The registry is emptied after the elements are deleted, so it no longer lists
            // spheres that are gone.
            CreatedClashSpheres.Instance.UnregisterAll();
            RevitHelpers.ActivateAndRefreshView(uiApp.ActiveUIDocument);
            // ToList copies the issues so that List.ForEach can reset each flag on the IList.
            issues.ToList().ForEach(i => i.IsClashSpheresShown = false);
        }

    }
}
