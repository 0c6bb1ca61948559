/*
 * Defines the command that makes the hidden elements of the active document match a saved
 * viewpoint, and is enabled for any view model that has a Viewpoint. Behind a progress window, it
 * loads the viewpoint's hidden-element information and searches the document for matching model
 * items with cancellable progress. It then unhides everything, hides only the items found and logs
 * the elapsed time. Cancellation ends silently and other exceptions are shown through the view
 * model.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Autodesk.Navisworks.Api;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Utils;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using Application = Autodesk.Navisworks.Api.Application;
using Resources = PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Properties.Resources;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Commands
{
    /// <summary>
    /// Command Class for restoring the element visibilities.
    /// </summary>
    public class RestoreElementsVisibilityCommand : NavisworksApplicationCommand
    {
        public RestoreElementsVisibilityCommand(JalsaBexViewModel viewModel, OperationQueueManager operationQueueManager)
            : base(viewModel, operationQueueManager, null)
        {
            this.Command = new RelayCommand<ViewpointViewModel>(this.RestoreElementsVisibility, CanRestoreElementsVisibility);
        }

        private static bool CanRestoreElementsVisibility(ViewpointViewModel obj)
        {
            return obj?.Viewpoint != null;
        }

        #region CanExecute functions

        private async void RestoreElementsVisibility(ViewpointViewModel vm)
        {
            try
            {
                var progressViewModel = new ProgressViewModel(new CancellationTokenSource())
                {
                    Title = Resources.Progress_HideSavedElementsCommand_Title,
                    CurrentStep = Resources.Progress_HideSavedElementsCommand_DownloadingElementsToHideStep,
                    IsMarquee = true
                };

                using (ProgressWorkerUIContext.BeginProgress(Application.Gui.MainWindow.Handle, progressViewModel))
                {
                    //first we fetch the viewpoint hidden elements from server if not already done.
                    await vm.LoadHiddenElementsInfo(progressViewModel);

                    // Read after the awaited load so it reflects the fetched data; it may still be
                    // null.
                    HiddenElementsInfo hiddenElementsInfo = vm.HiddenElementsInfo;

                    var sw = Stopwatch.StartNew();

                    // Stays null when there is no hidden-element list, and in that case the
                    // document ends with nothing hidden.
                    List<ModelItem> restoredItems = null;
                    if (hiddenElementsInfo?.HiddenElements != null)
                    {
                        // The search gets the progress view model's reporter and cancellation
                        // token; if it throws OperationCanceledException, the visibility changes
                        // below are skipped.
                        restoredItems = NavisworksSearchEngine.FindModelItemsFromSavedCollection(
                            Application.ActiveDocument, hiddenElementsInfo.HiddenElements, new Common.Utils.ProgressWithCancellation<Common.Models.ReportProgress>(progressViewModel.ReportProgress.Report, progressViewModel.CancellationToken)
                        );
                    }

                    var reportMessage = new Common.Models.ReportProgress()
                    {
                        CurrentStep = Resources.Progress_HideSavedElementsCommand_HideElementsStep
                    };

                    // Switches the progress text to the hiding step before the document is
                    // changed.
                    progressViewModel.ReportProgress.Report(reportMessage);

                    //Reset hide all. At this point we should have already restored state.
                    Application.ActiveDocument.Models.ResetAllHidden();
                    // Order matters: ResetAllHidden first makes every element visible, so
                    // afterwards exactly the restored items are hidden. For example, if A and B
                    // were hidden and only C is saved, A and B reappear and C is hidden.
                    if (restoredItems != null)
                    {
                        //We then hide the elements which were in hidden state.
                        Application.ActiveDocument.Models.SetHidden(restoredItems, true);
                    }

                    NavisworksHelpers.OutputStopwatchElapsed(sw);
                }
            }
            catch (OperationCanceledException)
            {
                // A cancellation was requested, this is not an error in our case.
            }
            catch (Exception ex)
            {
                this.ViewModel.DisplayUnhandledException(Common.Properties.Resources.Error_Unexpected, ex);
            }
        }

        #endregion CanExecute functions
    }
}
