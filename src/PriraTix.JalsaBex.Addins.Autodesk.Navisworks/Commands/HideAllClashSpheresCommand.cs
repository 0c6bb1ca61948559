/*
 * Defines the command that removes all visible clash spheres and then marks every issue as no
 * longer showing its clash. It is enabled when the issue list is available and a document is open.
 */
using System.Collections.Generic;
using System.Linq;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Utils;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Commands
{
    internal class HideAllClashSpheresCommand : NavisworksClashApplicationCommand
    {
        public HideAllClashSpheresCommand(
            JalsaBexViewModel viewModel,
            OperationQueueManager operationQueueManager,
            INavisworksVisibleClashSphere visibleClashSpheres)
            : base(viewModel, operationQueueManager, null, visibleClashSpheres)
        {
            this.Command = new RelayCommand(this.HideAllClashSpheres, this.CanHideAllClashSpheres);
        }

        private bool CanHideAllClashSpheres(object obj)
        {
            return this.IsIssuesListAvailable() && this.HasDocumentOpened();
        }

        private void HideAllClashSpheres()
        {
            this.VisibleClashSpheres.DeleteAllSpheres();

            // ToList iterates over a snapshot of the issues, and a null Issues collection gives an
            // empty loop rather than an exception.
            foreach (IssueViewModel issueVm in this.ViewModel.Issues?.ToList() ?? new List<IssueViewModel>())
            {
                issueVm.IsClashShown = false;
            }
        }
    }
}
