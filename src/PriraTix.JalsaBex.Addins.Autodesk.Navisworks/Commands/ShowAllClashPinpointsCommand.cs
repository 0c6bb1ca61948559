/*
 * Defines the command that shows clash markers for a given list of issues, or for all issues when
 * the list is null. With the billboard setting on, it drives the overlay pinpoints. Otherwise it
 * hides every overlay pinpoint and passes the list to the view model's show-all-clash-spheres
 * command. Nothing happens when no user is signed in.
 */
using System.Collections.Generic;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Overlays;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Utils;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Commands
{
    internal class ShowAllClashPinpointsCommand : NavisworksClashApplicationCommand
    {
        public ShowAllClashPinpointsCommand(JalsaBexViewModel viewModel, OperationQueueManager operationQueueManager, INavisworksVisibleClashSphere visibleClashSpheres)
        : base(viewModel, operationQueueManager, null, visibleClashSpheres)
        {
            this.Command = new RelayCommand<List<IssueViewModel>>(this.ShowAllClashPinpoints, this.CanShowAllClashPinpoints);
        }

        private bool CanShowAllClashPinpoints(object obj)
        {
            return this.IsIssuesListAvailable() && this.HasDocumentOpened();
        }

        private void ShowAllClashPinpoints(List<IssueViewModel> issueViewModels)
        {
            if (this.ViewModel.CurrentUser == null)
            {
                return;
            }

            if (this.ViewModel.CurrentUser.UserAddinSettings.ShowClashSpheresAsBillboardsInsteadOfSpheres)
            {
                // A null list means all issues; a non-null list, even an empty one, is shown as
                // given.
                if (issueViewModels != null)
                {
                    OverlayRenderManager.Instance.ShowClashPinpoints(issueViewModels);
                    return;
                }

                OverlayRenderManager.Instance.ShowAllClashPinpoints();
                return;
            }

            // Clearing the pinpoints first means the two marker kinds are not shown together once
            // the user uses spheres.
            OverlayRenderManager.Instance.HideAllClashPinpoints();
            this.ViewModel.ShowAllClashSpheresCommand.Execute(issueViewModels);
        }
    }
}
