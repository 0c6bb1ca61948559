/*
 * Restores an issue viewpoint's saved clipping planes and section box into the active AutoCAD
 * view. The command is enabled only when the base checks pass, the active view is supported and
 * the saved ClipMode is something other than None.
 */
using PriraTix.JalsaBex.Addins.Autodesk.AutoCAD.Helpers;
using PriraTix.JalsaBex.Addins.Common.Commands;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;

namespace PriraTix.JalsaBex.Addins.Autodesk.AutoCAD.Commands
{
    public class RestoreClippingPlanesCommand : AutoCadApplicationCommand
    {
        public RestoreClippingPlanesCommand(JalsaBexViewModel rootViewModel)
            : base(rootViewModel)
        {
            Command = new RelayCommand<IssueViewModel>(RestoreClippingPlanes, CanRestoreClippingPlanes);
        }

        private bool CanRestoreClippingPlanes(IssueViewModel issueVm)
        {
            // Any null along the issue, viewpoint or view-state chain counts as ClipMode None,
            // which disables the command.
            return CanExecuteCommandBase() && IsActiveViewSupported() && (issueVm?.CurrentViewpoint?.Viewpoint?.ViewState?.ClipMode ?? ViewpointClipMode.None) != ViewpointClipMode.None;
        }

        private void RestoreClippingPlanes(IssueViewModel issueVm)
        {
            if (CanRestoreClippingPlanes(issueVm))
            {
                // Both the clip planes and the section box are passed on, whichever ClipMode is
                // saved, and existing sections are not deleted first.
                SectioningHelper.RestoreClippingPlanesIntoActiveView(issueVm.CurrentViewpoint.Viewpoint.ViewState.ClipPlanes);
                SectioningHelper.RestoreSectionBoxIntoActiveView(issueVm.CurrentViewpoint.Viewpoint.ViewState.SectionBox);
            }
        }
    }
}
