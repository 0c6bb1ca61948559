/*
 * Defines a diagnostic command that is always enabled. It reads the hidden and then the selected
 * element models of the active document, then clears the shared model-items cache. The helpers'
 * return values are not used.
 */
using System.Threading;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using Application = Autodesk.Navisworks.Api.Application;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Commands
{
    /// <summary>
    /// Quick command Class for debugging purpose.
    /// </summary>
    public class DebugCommand : NavisworksApplicationCommand
    {
        public DebugCommand(JalsaBexViewModel viewModel, OperationQueueManager operationQueueManager)
            : base(viewModel, operationQueueManager, "Test Hidden Elements retrieval")
        {
            this.Command = new RelayCommand(this.ExecuteCommand, this.CanExecuteCommand);
        }

        private void ExecuteCommand()
        {
            // Same UI-thread guard as the other commands: re-queue through the operation queue and
            // return.
            if (!this.UiDispatcher.CheckAccess())
            {
                ThreadPool.QueueUserWorkItem(
                (o) =>
                {
                    this.OperationQueueManager.EnqueueOperation(this.ExecuteCommand);
                });
                return;
            }

            NavisworksHelpers.GetHiddenElementModels(Application.ActiveDocument);
            NavisworksHelpers.GetSelectedElementModels(Application.ActiveDocument);
            // Clearing ModelItemsMap last leaves the cache empty after each run, whatever the two
            // lookups put into it.
            ModelItemsCache.ModelItemsMap.Clear();
        }

        private bool CanExecuteCommand(object obj)
        {
            return true;
        }
    }
}
