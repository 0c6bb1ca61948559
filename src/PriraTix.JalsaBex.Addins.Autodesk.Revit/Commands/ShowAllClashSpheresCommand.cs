/*
 * Shows clash spheres for the issues that have a clash, with a progress window while they are
 * drawn. The command is enabled only when the issues list is available and the active view is 3D.
 * A perspective view stops it with a warning before any work is queued. The issues are filtered on
 * the calling side, and the queued operation runs later through the external event handler.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit.UI;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Commands
{
    public class ShowAllClashSpheresCommand : RevitApplicationCommand
    {
        public ShowAllClashSpheresCommand(UIApplication uiApplication,
                                          JalsaBexViewModel mainWindowViewModel, 
                                          ExternalEventHandler externalEventHandler)
                    : base(uiApplication, mainWindowViewModel, externalEventHandler, Resources.IssueFromActiveViewText)
        {
            Command = new RelayCommand(InvokeShowAllClashSpheres, CanShowAllClashSpheres);
        }

        private bool CanShowAllClashSpheres(object obj)
        {
            return IsIssuesListAvailable() && IsActiveView3D();
        }

        private void InvokeShowAllClashSpheres()
        {
            if (RevitHelpers.IsPerspectiveView(UiApplication.ActiveUIDocument.ActiveView))
            {
                MessageBox.Show(Resources.Error_NotAllowedWithPerspectiveViewOpened, Resources.OperationNotAvailable, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            List<IssueViewModel> issuesWithClash = ViewModel.Issues.Where(x => x.Issue.HasClash).ToList();

            // With no clashing issues nothing is queued, so no progress window appears.
            if (issuesWithClash.Any())
            {
                ExternalEventHandler.EnqueueOperation(uiApp => ShowAllClashSpheres(uiApp, issuesWithClash));
            }
        }

        private void ShowAllClashSpheres(UIApplication uiApp, List<IssueViewModel> issues)
        {
            // The list is checked again because the queued operation runs after the button was
            // clicked.
            if (!IsIssuesListAvailable())
                return;

            var processWindowViewModel = new ProgressViewModel
            { 
                Title = Resources.ShowAllClashSpheresCommand_ShowAllClashSpheres_Progress_Title,
                CurrentStep = Resources.ShowAllClashSpheresCommand_Progress_PreparingStep,
            };

            using (var progressUiContext = new ProgressWorkerUIContext(processWindowViewModel))
            {
                // The progress window is parented to the current process's main window.
                progressUiContext.Start(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle);

                // Progress from the helper goes into the window's view model through
                // ReportProgress.
                ClashSphereVisibilityHelper.ShowClashSpheres(uiApp, issues, processWindowViewModel.ReportProgress);
            }
        }
    }
}
