/*
 * Defines the command that shows viewpoint pinpoints in the overlay for the given issues, or for
 * every issue when the argument is null. It is enabled when the issue list is available, a
 * document is open and the overlay manager has pinpoints enabled. It does not depend on the
 * billboard setting.
 */
using System.Collections.Generic;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Overlays;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Utils;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Commands
{
    internal class ShowAllViewPinpointsCommand : NavisworksClashApplicationCommand
    {
        public ShowAllViewPinpointsCommand(JalsaBexViewModel viewModel, OperationQueueManager operationQueueManager, INavisworksVisibleClashSphere visibleClashSpheres)
            : base(viewModel, operationQueueManager, null, visibleClashSpheres)
        {
            this.Command = new RelayCommand<List<IssueViewModel>>(
                this.ShowAllViewPinpoints, this.CanShowAllViewPinpoints);
        }

        private bool CanShowAllViewPinpoints(object obj)
        {
            return this.IsIssuesListAvailable()
                && this.HasDocumentOpened()
                && OverlayRenderManager.Instance.EnablePinpoint;
        }

        private void ShowAllViewPinpoints(List<IssueViewModel> issueViewModels)
        {
            // A null list, not an empty one, selects the show-all path; an empty list goes to
            // ShowViewpointPinpoints.
            if (issueViewModels != null)
            {
                OverlayRenderManager.Instance.ShowViewpointPinpoints(issueViewModels);
                return;
            }

            OverlayRenderManager.Instance.ShowAllViewpointPinpoints();
        }
    }
}
