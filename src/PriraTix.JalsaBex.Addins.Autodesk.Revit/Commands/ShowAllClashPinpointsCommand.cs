/*
 * Shows the clash sphere for every issue in the list that has a clash. The command is enabled when
 * the issue list is loaded and the active view is 3D. On invocation it refuses perspective views
 * with a warning and snapshots the clashing issues. It then queues a Revit operation only when at
 * least one clashing issue exists. That operation rechecks the list, opens a cancellable progress
 * window over the main window, and has the sphere helper report progress into it while it works.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PriraTix.JalsaBex.Addins.Common.Properties;
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Commands
{
    public class ShowAllClashPinpointsCommand : RevitApplicationCommand
    {
        public ShowAllClashPinpointsCommand(UIApplication uiApplication, JalsaBexViewModel mainWindowViewModel, ExternalEventHandler externalEventHandler) : base(uiApplication,
            mainWindowViewModel, externalEventHandler)
        {
            // Uses the non-generic RelayCommand because the command works on the whole issue list
            // and ignores any parameter.
            Command = new RelayCommand(InvokeShowAllClashSpheres, CanShowAllClashPinpoints);
        }

        private bool CanShowAllClashPinpoints(object obj)
        {
            return IsIssuesListAvailable() && IsActiveView3D();
        }

        private void InvokeShowAllClashSpheres()
        {
            // This checks perspective directly instead of calling VerifyIfInPerspectiveView, so
            // the warning also appears while RevitExecutionScope is active.
            if (RevitHelpers.IsPerspectiveView(UiApplication.ActiveUIDocument.ActiveView))
            {
                MessageBox.Show(Resources.Error_NotAllowedWithPerspectiveViewOpened, Resources.OperationNotAvailable, MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.None);
                return;
            }

            // The snapshot is taken at invocation time, so issues added before the queued
            // operation runs are not included.
            var issuesWithClash = ViewModel.Issues.Where(x => x.HasClash).ToList();
            if (issuesWithClash.Count > 0)
            {
                ExternalEventHandler.EnqueueOperation((uiApp) => { ShowAllClashPinpoints(uiApp, issuesWithClash); });
            }
        }

        private void ShowAllClashPinpoints(UIApplication uiApp, List<IssueViewModel> issues)
        {
            // Rechecked when the queued work runs, since a project change or reload may have
            // started after queuing.
            if (IsIssuesListAvailable() == false)
                return;
            // The cancellation source and progress context are disposed at the end of this method,
            // after the helper call returns.
            using var cts = new CancellationTokenSource();
            var progressViewModel = new ProgressViewModel(cts)
            {
                Title = Resources.ShowAllClashSpheresCommand_ShowAllClashSpheres_Progress_Title,
                CurrentStep = Resources.ShowAllClashSpheresCommand_Progress_PreparingStep
            };

            using var progressWorkerUiContext = new ProgressWorkerUIContext(progressViewModel);
            // The progress window is started against the process main window handle before the
            // long helper call.
            progressWorkerUiContext.Start(Process.GetCurrentProcess().MainWindowHandle);
            // The progress view model's ReportProgress is passed as the callback, so the helper
            // drives the window's progress display.
            ClashSphereVisibilityHelper.ShowClashSpheres(uiApp, issues, progressViewModel.ReportProgress);
        }
    }
}
