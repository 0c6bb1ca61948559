/*
 * Defines the per-issue command that deletes one issue's clash spheres, keyed by each clash's
 * UniqueId, and then clears the issue's IsClashShown flag. CanExecute requires a non-null issue
 * with HasClash true.
 */
using System.Linq;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Utils;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Commands
{
    internal class HideClashSphereCommand : NavisworksClashApplicationCommand
    {
        public HideClashSphereCommand(
            JalsaBexViewModel viewModel,
            OperationQueueManager operationQueueManager,
            INavisworksVisibleClashSphere visibleClashSpheres)
            : base(viewModel, operationQueueManager, null, visibleClashSpheres)
        {
            this.Command = new RelayCommand<IssueViewModel>(this.HideClashSphere, this.CanHideClashSpheres);
        }

        private bool CanHideClashSpheres(IssueViewModel issueVm)
        {
            return issueVm?.HasClash == true;
        }

        private void HideClashSphere(IssueViewModel issueVm)
        {
            // When no clash collection is returned nothing is deleted, but IsClashShown is still
            // reset below.
            if (issueVm.GetAllAvailableClashes() != null)
            {
                this.VisibleClashSpheres.DeleteSpheres(issueVm.GetAllAvailableClashes().Select(c => c.UniqueId));
            }

            issueVm.IsClashShown = false;
        }
    }
}
