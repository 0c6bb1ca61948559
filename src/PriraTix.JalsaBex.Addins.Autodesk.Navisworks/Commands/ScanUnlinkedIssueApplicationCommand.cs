/*
 * Lets the user choose clash tests and scan them for unlinked issues in a modal window. The
 * command moves onto the UI thread, awaits asynchronous creation of the scan view model, then
 * creates the window. It wires the window's scan command to the scanner before showing the window.
 */
using System;
using System.Linq;
using System.Windows;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Synchronizing;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.ViewModels;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Views;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Commands;

public class ScanUnlinkedIssueApplicationCommand : NavisworksApplicationCommand
{
    private readonly IWindowManager windowManager;
    private readonly IClashUnlinkedIssueScan clashUnlinkedIssueScan;

    public ScanUnlinkedIssueApplicationCommand(JalsaBexViewModel viewModel, OperationQueueManager operationQueueManager, IWindowManager windowManager, IClashUnlinkedIssueScan clashUnlinkedIssueScan) : base(viewModel, operationQueueManager, "Scan unlinked issue")
    {
        this.windowManager = windowManager;
        this.clashUnlinkedIssueScan = clashUnlinkedIssueScan;
        Command = new RelayCommand(ScanUnlinkedIssue, CanScanUnlinkedIssue);
    }

    private bool CanScanUnlinkedIssue(object obj)
    {
        return HasDocumentOpened() && IsIssuesListAvailable();
    }

    private async void ScanUnlinkedIssue()
    {
        if (!UiDispatcher.CheckAccess())
        {
            // Invoke blocks the calling thread only until the UI-thread call reaches its first
            // await, since an async void method returns there.
            UiDispatcher.Invoke(ScanUnlinkedIssue);

            return;
        }

        var scanUnlinkedIssueViewModel = await ScanUnlinkedIssueViewModel.CreateAsync();
        ShowUnlinkedIssueWindow(scanUnlinkedIssueViewModel);
    }

    private void ShowUnlinkedIssueWindow(ScanUnlinkedIssueViewModel scanUnlinkedIssueViewModel)
    {
        var scanUnlinkedIssueWindow = windowManager.CreateWindowInstance<ScanUnlinkedIssueWindow>(scanUnlinkedIssueViewModel);

        scanUnlinkedIssueViewModel.ScanCommand = new RelayCommand(
            async () =>
            {
                try
                {
                    // IsScanning is set for the duration of the scan and reset in finally, on both
                    // success and failure.
                    scanUnlinkedIssueViewModel.IsScanning = true;

                    await this.clashUnlinkedIssueScan.ScanAsync(scanUnlinkedIssueViewModel.SelectedTests.ToList());
                }
                catch (Exception)
                {
                    // Any failure shows a generic error message; finally still runs after this
                    // return, so the window closes in both cases.
                    MessageBox.Show(Resources.Error_Unhandled);

                    return;
                }
                finally
                {
                    // Closing here, after the await, keeps the dialog open while the scan runs.
                    scanUnlinkedIssueWindow.Close();

                    scanUnlinkedIssueViewModel.IsScanning = false;
                }
            },
            canExecute: c => scanUnlinkedIssueViewModel.SelectedTests.Any());

        scanUnlinkedIssueWindow.ShowDialog();
    }
}
