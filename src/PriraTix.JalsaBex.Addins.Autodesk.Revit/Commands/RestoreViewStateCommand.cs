/*
 * Brings back an issue's saved view state by running two inner commands in order: the section box
 * restore first, then the element visibility restore. It creates both inner commands with the same
 * application, view model and event handler. It is enabled when either inner command can run. Each
 * inner command then makes its own availability check, so a viewpoint without a box still gets its
 * visibility restored.
 */
using Autodesk.Revit.UI;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Commands
{
    public class RestoreViewStateCommand : RevitApplicationCommand
    {
        private readonly RestoreClippingPlanesCommand restoreClippingPlanesCommand;
        private readonly RestoreElementsVisibilityCommand restoreElementsVisibilityCommand;

        public RestoreViewStateCommand(UIApplication uiApplication, JalsaBexViewModel mainWindowViewModel, ExternalEventHandler externalEventHandler) : base(uiApplication,
            mainWindowViewModel, externalEventHandler)
        {
            Command = new RelayCommand<IssueViewModel>(RestoreViewState, CanRestoreViewState);
            this.restoreClippingPlanesCommand = new RestoreClippingPlanesCommand(uiApplication, mainWindowViewModel, externalEventHandler);
            this.restoreElementsVisibilityCommand = new RestoreElementsVisibilityCommand(uiApplication, mainWindowViewModel, externalEventHandler);
        }

        private bool CanRestoreViewState(IssueViewModel obj)
        {
            if (obj is null || IsActiveView3D() == false)
            {
                return false;
            }

            // Either part is enough to enable the command; the null and 3D checks above return
            // early before the inner commands are asked.
            return restoreElementsVisibilityCommand.CanExecute(obj) || restoreClippingPlanesCommand.CanExecute(obj);
        }

        private void RestoreViewState(IssueViewModel issueVm)
        {
            // The perspective check runs once here and shows its warning before any inner command
            // is tried; the visibility command repeats the check, which passes by then.
            if (VerifyIfInPerspectiveView())
            {
                return;
            }

            // Both inner commands queue their own operations on the shared handler, so these calls
            // only schedule the work rather than finish it.
            restoreClippingPlanesCommand.ExecuteIfAvailable(issueVm);
            restoreElementsVisibilityCommand.ExecuteIfAvailable(issueVm);
        }
    }
}
