/*
 * Shows the clash pinpoint of one issue that has a clash, when the active view is 3D, by
 * forwarding the issue to the view model's show clash sphere command.
 */
using Autodesk.Revit.UI;
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Commands
{
    public class ShowClashPinpointCommand : RevitApplicationCommand
    {
        public ShowClashPinpointCommand(UIApplication uiApplication, JalsaBexViewModel mainWindowViewModel, ExternalEventHandler externalEventHandler) : base(uiApplication,
            mainWindowViewModel, externalEventHandler)
        {
            Command = new RelayCommand<IssueViewModel>(ShowClashPinpoint, CanShowClashPinpoint);
        }

        private bool CanShowClashPinpoint(IssueViewModel obj)
        {
            return IsActiveView3D() && obj is not null && obj.HasClash;
        }

        private void ShowClashPinpoint(IssueViewModel issueVm)
        {
            // The perspective check and the queuing happen inside the forwarded command, so this
            // method adds no checks beyond its own enable rule.
            ViewModel.ShowClashSphereCommand.Execute(issueVm);
        }
    }
}
