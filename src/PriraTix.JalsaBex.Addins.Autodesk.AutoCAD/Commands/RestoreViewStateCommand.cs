/*
 * Combines the clipping-plane restore and the hidden-element restore into one command. It is
 * enabled for a non-null issue when the base checks pass and at least one of the two inner
 * commands can execute. Running it calls ExecuteIfAvailable on the clipping-plane command first,
 * then on the visibility command.
 */
using PriraTix.JalsaBex.Addins.Common.Commands;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Autodesk.AutoCAD.Commands
{
    internal class RestoreViewStateCommand : AutoCadApplicationCommand
    {
        private readonly RestoreClippingPlanesCommand restoreClippingPlanesCommand;
        private readonly RestoreElementsVisibilityCommand restoreElementsVisibilityCommand;

        public RestoreViewStateCommand(JalsaBexViewModel rootViewModel)
            : base(rootViewModel)
        {
            Command = new RelayCommand<IssueViewModel>(RestoreViewState, CanRestoreViewState);

            // Both inner commands are private instances built from the same root view model and
            // are not shared with other callers.
            restoreElementsVisibilityCommand = new RestoreElementsVisibilityCommand(rootViewModel);
            restoreClippingPlanesCommand = new RestoreClippingPlanesCommand(rootViewModel);
        }

        private bool CanRestoreViewState(IssueViewModel obj)
        {
            return obj != null && CanExecuteCommandBase() && (restoreElementsVisibilityCommand.CanExecute(obj) || restoreClippingPlanesCommand.CanExecute(obj));
        }

        private void RestoreViewState(IssueViewModel issueVm)
        {
            restoreClippingPlanesCommand.ExecuteIfAvailable(issueVm);
            restoreElementsVisibilityCommand.ExecuteIfAvailable(issueVm);
        }
    }
}
