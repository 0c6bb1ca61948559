/*
 * Shows a modal dialog where the user selects clash tests, then starts a clash status
 * synchronization for them. When called off the UI thread, the command re-enqueues itself from a
 * thread-pool work item and returns. On the UI thread it builds the view model and window, and
 * wires the dialog's synchronize command to close the window before awaiting the synchronizer.
 */
using System.Linq;
using System.Threading;
using System.Windows;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Synchronizing;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.ViewModels;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Views;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Commands;

public class ClashStatusSyncApplicationCommand : NavisworksApplicationCommand
{
    private readonly IWindowManager windowManager;
    private readonly IClashStatusSynchronizer clashStatusSynchronizer;

    public ClashStatusSyncApplicationCommand(JalsaBexViewModel viewModel, OperationQueueManager operationQueueManager, IWindowManager windowManager, IClashStatusSynchronizer clashStatusSynchronizer) : base(viewModel, operationQueueManager, "Clash sync status")
    {
        this.windowManager = windowManager;
        this.clashStatusSynchronizer = clashStatusSynchronizer;
        Command = new RelayCommand(SynchronizeClashStatus, CanSynchronizeClashStatus);
    }

    private bool CanSynchronizeClashStatus(object obj)
    {
        return HasDocumentOpened() && IsIssuesListAvailable();
    }

    private void SynchronizeClashStatus()
    {
        if (!UiDispatcher.CheckAccess())
        {
            // The queued call runs this method again from the start, so the thread check is
            // repeated before any window is created.
            ThreadPool.QueueUserWorkItem(a =>
            {
                OperationQueueManager.EnqueueOperation(SynchronizeClashStatus);
            });

            return;
        }

        var synchronizeViewModel = new ClashStatusSyncViewModel();
        var synchronizeWindow =windowManager.CreateWindowInstance<ClashStatusSyncWindow>(synchronizeViewModel);
        
        synchronizeViewModel.SynchronizeCommand = new RelayCommand(
            async () =>
            {
                // The window closes before the await, so ShowDialog can return while the
                // synchronization is still running.
                synchronizeWindow.Close();

                // ToList copies the selection at this moment, so the synchronizer gets a fixed
                // list of tests.
                await clashStatusSynchronizer.Synchronize(synchronizeViewModel.SelectedTests.ToList());
            }, 
            c => synchronizeViewModel.SelectedTests.Any());

        synchronizeWindow.ShowDialog();
    }
}
