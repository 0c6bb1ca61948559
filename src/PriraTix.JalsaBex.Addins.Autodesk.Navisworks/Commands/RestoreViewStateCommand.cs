/*
 * Restores an issue's saved view state by delegating to two inner commands: one for element
 * visibility and one for clipping planes. Both are built with this command's view model and queue.
 * The command is enabled when a document with models is open and at least one inner command can
 * run for the issue's current viewpoint. Executing it applies visibility first, then clipping
 * planes.
 */
using PriraTix.JalsaBex.Addins.Common.Commands;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.Utils;
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Commands
{
   /// <summary>
   /// Command to restore the original view state of an issue, including clipping planes and element visibility.
   /// </summary>
   public class RestoreViewStateCommand : NavisworksApplicationCommand
   {
      private readonly RestoreClippingPlanesCommand restoreClippingPlanesCommand;
      private readonly RestoreElementsVisibilityCommand restoreElementsVisibilityCommand;

      public RestoreViewStateCommand(JalsaBexViewModel viewModel, OperationQueueManager operationQueueManager)
         : base(viewModel, operationQueueManager, null)
      {
         Command = new RelayCommand<IssueViewModel>(RestoreViewState, CanRestoreViewState);
         restoreClippingPlanesCommand = new RestoreClippingPlanesCommand(viewModel, operationQueueManager);
         restoreElementsVisibilityCommand = new RestoreElementsVisibilityCommand(viewModel, operationQueueManager);
      }

      private bool CanRestoreViewState(IssueViewModel issue)
      {
         // A null issue or a document without models disables the command before either inner
         // command is consulted.
         if (issue is null || !HasDocumentOpened())
         {
            return false;
         }

         var currentViewpoint = issue.CurrentViewpoint;
         // Either part is enough to enable the restore. An issue with only saved visibility, or
         // only saved clipping planes, can still be restored.
         return restoreElementsVisibilityCommand.CanExecute(currentViewpoint) || restoreClippingPlanesCommand.CanExecute(currentViewpoint);
      }

      private void RestoreViewState(IssueViewModel issueVm)
      {
         // A null issue, or an issue without a current viewpoint, makes execution a no-op.
         var currentViewpointVm = issueVm?.CurrentViewpoint;
         if (currentViewpointVm is null)
         {
            return;
         }

         restoreElementsVisibilityCommand.ExecuteIfAvailable(currentViewpointVm);
         restoreClippingPlanesCommand.ExecuteIfAvailable(currentViewpointVm);
      }
   }
}
