/*
 * Defines the command that isolates, in the active Navisworks document, the elements recorded as
 * selected in an issue's current viewpoint. It runs as an async void handler behind a progress
 * window on the Navisworks main window. It loads the viewpoint's selected-element information,
 * resolves it to ModelItems through ViewpointElementsFetcher and passes them to ElementsIsolator.
 * Cancellation ends silently, and any other exception is shown through the view model.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Autodesk.Navisworks.Api;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Utils;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using Application = Autodesk.Navisworks.Api.Application;
using Resources = PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Properties.Resources;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Commands
{
    internal class IsolateElementsCommand : NavisworksApplicationCommand
    {
        public IsolateElementsCommand(JalsaBexViewModel viewModel, OperationQueueManager operationQueueManager)
            : base(viewModel, operationQueueManager, null)
        {
            this.Command = new RelayCommand<IssueViewModel>(this.IsolateElementsWithProgress, CanIsolateElements);
        }

        /// <summary>
        /// Can isolate all the elements stored in a IssueViewModel if possible.
        /// </summary>
        /// <param name="obj">The View Model (IssueViewModel) that the GetIsolateElements for</param>
        private static bool CanIsolateElements(IssueViewModel obj)
        {
            ViewpointViewModel viewpoint = obj?.ViewpointImagesViewerViewModel?.CurrentViewpoint;
            // True only when the issue's current viewpoint exists and reports selected elements;
            // any null along the chain gives false.
            return viewpoint?.Viewpoint != null && viewpoint.Viewpoint.HasSelectedElements;
        }

        private async void IsolateElementsWithProgress(IssueViewModel issue)
        {
            try
            {
                // Checked again because Execute can be called directly, for example with a null
                // issue, without CanExecute having passed.
                if (!CanIsolateElements(issue))
                {
                    return;
                }

                var progressViewModel = new ProgressViewModel(new CancellationTokenSource())
                {
                    Title = Resources.Progress_IsolateElementsCommand_Title,
                    CurrentStep = Resources.Progress_PreparingStep,
                    IsMarquee = true
                };

                using (ProgressWorkerUIContext.BeginProgress(Application.Gui.MainWindow.Handle, progressViewModel))
                {
                    // Awaited first so the selected-element information is loaded before the
                    // synchronous fetch and isolation use it; both steps share the same progress
                    // view model.
                    await issue.ViewpointImagesViewerViewModel.CurrentViewpoint.LoadSelectedElementsInfo(progressViewModel);
                    IsolateElements(issue, issue.ViewpointImagesViewerViewModel.CurrentViewpoint, progressViewModel);
                }
            }
            catch (OperationCanceledException)
            {
                // A cancellation was requested, this is not an error in our case.
            }
            catch (Exception ex)
            {
                // An async void method has no caller that could observe an exception, so any
                // exception other than cancellation is caught and shown here.
                this.ViewModel.DisplayUnhandledException(Common.Properties.Resources.Error_Unexpected, ex);
            }
        }

        private void IsolateElements(IssueViewModel issue, ViewpointViewModel viewpointVm, ProgressViewModel progressViewModel)
        {
            //We retrieve the ModelItems
            List<ModelItem> selectedItems = ViewpointElementsFetcher.GetSelectedItemsFromViewpointViewModel(viewpointVm, progressViewModel);
            var elementIsolator = new ElementsIsolator(ViewModel, issue, selectedItems);
            elementIsolator.Isolate(progressViewModel);
        }
    }
}
