/*
 * Pulls the issue statuses linked to the user's selected clash tests from the JalsaBex API and
 * writes the resulting clash status changes back into the Navisworks document. Synchronize takes a
 * working copy of the document's clash test data and the GUIDs of the chosen tests.
 * StartProgressBar then runs Execute under a marquee progress window. Execute edits only that
 * copy, through the clash test service, and tallies the changes in a SynchronizeResult. The copy
 * replaces the document data only when at least one clash changed, and every run ends in a
 * success, cancellation or error dialog.
 */
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Models;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Services;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Addins.Common.Models;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Clash;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.Utils;
using PriraTix.JalsaBex.Addins.Common.Views.Controls;
using Ookii.Dialogs.Wpf;
using Application = Autodesk.Navisworks.Api.Application;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Synchronizing
{
    public class ClashStatusSynchronizer : IClashStatusSynchronizer
    {
        private readonly JalsaBexApiClient apiClient;
        private readonly IClashTestService clashTestService;
        private readonly ICurrentProjectAndHubContextProvider currentProjectAndHubContextProvider;
        /// <summary>
        /// GUIDs of the tests chosen in Synchronize. Execute filters the working copy's saved tests
        /// against them, and its length is the total shown in each progress step.
        /// </summary>
        private Guid[] clashTestsListToSynchronize;
        /// <summary>
        /// Copy of the document clash data that Execute edits. It is handed to
        /// ApplyDocumentClashTestsData only after a run that changed something, so a cancelled or
        /// failed run never applies it.
        /// </summary>
        private ClashTestsData workingClashTestData;

        public ClashStatusSynchronizer(
            JalsaBexApiClient apiClient,
            ICurrentProjectAndHubContextProvider currentProjectAndHubContextProvider, 
            IClashTestService clashTestService)
        {
            this.apiClient = apiClient;
            this.currentProjectAndHubContextProvider = currentProjectAndHubContextProvider;
            this.clashTestService = clashTestService;
        }

        public async Task Synchronize(List<ClashTestModel> selectedClashTests)
        {
            // Both fields must be set before StartProgressBar, because Execute and
            // ApplyChangesToDocumentTestData read them. Each call replaces the previous copy.
            workingClashTestData = clashTestService.GetDocumentClashTestsDataCopy();
            clashTestsListToSynchronize = selectedClashTests.Select(x => x.ClashTest.Guid).ToArray();
            await StartProgressBar();
        }

        private async Task StartProgressBar()
        {
            ProgressViewModel progressViewModel = new(new CancellationTokenSource())
            {
                Title = Resources.Synchronizing_In_Progress,
                IsMarquee = true
            };

            SynchronizeResult synchronizeResult;
            try
            {
                // The progress context is disposed at the end of this block before any result
                // dialog opens, also when Execute throws.
                using (ProgressWorkerUIContext progressWorkerUiContext = new(progressViewModel))
                {
                    progressWorkerUiContext.Start(Application.Gui.MainWindow.Handle);
                    synchronizeResult = await Execute(progressViewModel);
                    // Runs while the progress context is still active, so IsCancellable can be
                    // switched off before the document data is replaced.
                    ApplyChangesToDocumentTestData(synchronizeResult, progressViewModel);
                }
                ShowSuccessResult(synchronizeResult);
            }
            catch (OperationCanceledException)
            {
                // Cancellation comes from the check Execute makes before each test, so no data has
                // been applied at that point.
                ShowCancelResult();
            }
            catch (Exception exception)
            {
                ShowErrorResult(exception);
            }
        }

        private async Task<SynchronizeResult> Execute(ProgressViewModel progressViewModel)
        {
            SynchronizeResult result = new();
            var synchedClashTests = 0;
            // Tests are matched by GUID, and a selected GUID with no saved test is skipped but
            // still counts in the progress total. With 3 selected tests the steps are formatted
            // with 1 and 3, then 2 and 3, then 3 and 3.
            foreach (SavedItem item in workingClashTestData.GetSavedTests().Where(x => clashTestsListToSynchronize.Contains(x.Guid)))
            {
                ClashTest clashTest = (ClashTest)item;
                // Checked once per test, so a cancel request takes effect between API calls rather
                // than during one.
                progressViewModel.CancellationToken.ThrowIfCancellationRequested();
                progressViewModel.ReportProgress.Report(new ReportProgress {CurrentStep = string.Format(Resources.ClashTestSync, synchedClashTests + 1, clashTestsListToSynchronize.Length)});
                // The "B" format gives the GUID with hyphens inside braces, and that string is the
                // test id sent in the API context.
                ClashTestApiContext apiContext = new(
                                                     currentProjectAndHubContextProvider.SelectedHub.Id,
                                                     currentProjectAndHubContextProvider.SelectedProject.Id,
                                                     clashTest.Guid.ToString("B"));
                var statuses = await apiClient.GetClashTestIssueStatuses(apiContext);

                // Changes clash results inside the working copy and increments the counters in
                // result that the success dialog reports.
                clashTestService.UpdateClashStatus(clashTest, statuses, result, progressViewModel);

                synchedClashTests++;
            }

            return result;
        }

        private static void ShowSuccessResult(SynchronizeResult result)
        {
            TaskDialog successRes = CreateResultDialog();

            successRes.MainInstruction = string.Format(Resources.Synchronizing_ClashUpdated_Text, result.UpdatedClashes);
            successRes.MainIcon = TaskDialogIcon.Information;

            // The breakdown appears only when something changed, with the reviewed count listed
            // before the approved count.
            if (result.UpdatedClashes > 0)
            {
                string moveToApprovedText = string.Format(Resources.Synchronizing_MoveToApproved_Text, result.ApprovedClashes);
                string moveToReviewedText = string.Format(Resources.Synchronizing_MoveToReviewed_Text, result.ReviewedClashes);
                successRes.Content = moveToReviewedText + "\n\r" + moveToApprovedText;

            }
            ShowResultDialog(successRes);
        }

        private void ApplyChangesToDocumentTestData(SynchronizeResult result, ProgressViewModel progressViewModel)
        {
            // Nothing changed, so the document keeps its own data and the working copy is simply
            // dropped.
            if (result.UpdatedClashes <= 0)
            {
                return;
            }

            // Cancellation is switched off in the progress window just before the working copy
            // replaces the document's clash data.
            progressViewModel.IsCancellable = false;
            clashTestService.ApplyDocumentClashTestsData(workingClashTestData);
        }

        private static void ShowCancelResult()
        {
            TaskDialog result = CreateResultDialog();
            string instructionText = Resources.Synchronizing_Cancelled_Text_Part1 + "\r\n" + Resources.Synchronizing_Cancelled_Text_Part2;

            result.MainInstruction = instructionText;
            result.MainIcon = TaskDialogIcon.Warning;

            ShowResultDialog(result);
        }

        private static void ShowErrorResult(Exception exception)
        {
            // Unexpected failures show the shared error message with the exception details instead
            // of a task dialog.
            var exceptionViewer = new ExceptionViewer(PriraTix.JalsaBex.Addins.Common.Properties.Resources.Error_Unexpected, exception);
            exceptionViewer.ShowDialog();
        }

        private static TaskDialog CreateResultDialog()
        {
            // Common title and width for the success and cancellation dialogs. ShowResultDialog
            // adds the single OK button and shows it modally.
            return new TaskDialog
            {
                WindowTitle = Resources.Synchronizing_Window_Title,
                Width = 260
            };
        }

        private static void ShowResultDialog(TaskDialog resultDialog)
        {
            resultDialog.Buttons.Add(new TaskDialogButton(ButtonType.Ok));
            resultDialog.ShowDialog();
        }
    }
}
