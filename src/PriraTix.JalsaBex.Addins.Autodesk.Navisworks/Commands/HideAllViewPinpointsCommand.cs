/*
 * Hides every viewpoint pinpoint through the shared overlay render manager; the command is enabled
 * only while the issues list is available and a document is open.
 */
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Overlays;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Utils;
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Commands;

internal class HideAllViewPinpointsCommand : NavisworksClashApplicationCommand
{
    public HideAllViewPinpointsCommand(JalsaBexViewModel viewModel, Common.Services.OperationQueueManager operationQueueManager, INavisworksVisibleClashSphere visibleClashSphere) : base(viewModel, operationQueueManager, null, visibleClashSphere)
    {
        Command = new RelayCommand(HideAllViewPinpoints, CanHideAllViewPinpoints);
    }

    private bool CanHideAllViewPinpoints(object obj)
    {
        return IsIssuesListAvailable() && HasDocumentOpened();
    }

    private void HideAllViewPinpoints()
    {
        OverlayRenderManager.Instance.HideAllViewpointPinpoints();
    }
}
