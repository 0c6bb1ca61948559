/*
 * Shows clash spheres for a batch of issues by running the single-issue show command on each
 * eligible issue. A cancellable progress dialog, owned by the Navisworks main window, tracks the
 * work. The issue list comes from the command parameter or, when that is null, from every issue in
 * the view model. Only issues the single-issue command can execute on are kept. After the loop,
 * every sphere held in the shared visible-sphere registry becomes the current selection, including
 * spheres shown earlier.
 */
using Autodesk.Navisworks.Api;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.Utils;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Commands
{
   public class ShowAllClashSpheresCommand : NavisworksClashApplicationCommand
   {
      public ShowAllClashSpheresCommand(JalsaBexViewModel viewModel, OperationQueueManager operationQueueManager, INavisworksVisibleClashSphere visibleClashSpheres)
         : base(viewModel, operationQueueManager, null, visibleClashSpheres)
      {
         Command = new RelayCommand<List<IssueViewModel>>(ShowAllClashSpheres, CanShowAllClashSpheres);
      }

      private bool CanShowAllClashSpheres(object obj) => IsIssuesListAvailable() && HasDocumentOpened();

      private void ShowAllClashSpheres(List<IssueViewModel> issueViewModels)
      {
         var showSphereCommand = ViewModel.ShowClashSphereCommand;
         // Only a null parameter falls back to ViewModel.Issues. An empty list stays empty and
         // returns below without showing the dialog.
         var issuesWithClashes = issueViewModels?.Where(x => showSphereCommand.CanExecute(x)).ToList() ?? ViewModel.Issues?.Where(x => showSphereCommand.CanExecute(x)).ToList();
         if (issuesWithClashes is null || !issuesWithClashes.Any())
         {
            return;
         }

         var progressViewModel = new ProgressViewModel(new CancellationTokenSource())
         {
            Title = Resources.ShowAllClashSpheresCommand_Progress_Title,
            CurrentStep = Resources.Progress_PreparingStep,
         };

         // The using declaration disposes the progress context on every exit path, including the
         // cancel return inside the loop.
         using var progressUIContext = new ProgressWorkerUIContext(progressViewModel);
         progressUIContext.Start(Application.Gui.MainWindow.Handle);

         // This is a double so the percentage division is not integer division. With 4 issues the
         // reports read 0, 25, 50 and 75 percent, because each report is sent before that issue's
         // spheres are created.
         double currentIssueStep = 0;

         foreach (var issueVm in issuesWithClashes)
         {
            // Cancellation is checked only between issues. Spheres already created stay in the
            // document, and the final selection is skipped.
            if (progressViewModel.CancelRequested)
            {
               return;
            }

            progressViewModel.ReportProgress.Report(new ReportProgress
            {
               ProgressPercentage = (int)Math.Round(currentIssueStep / issuesWithClashes.Count * 100),
               CurrentStep = string.Format(Resources.ShowAllClashSpheresCommand_Progress_CreatingStep, currentIssueStep + 1, issuesWithClashes.Count)
            });

            ViewModel.ShowClashSphereCommand.Execute(issueVm);
            currentIssueStep++;
         }

         // The selection is taken from the registry rather than from this loop, so it covers all
         // visible spheres.
         var createdSpheresModelItems = VisibleClashSpheres.GetAllInstances().Select(x => x.RootItem).ToList();
         Application.ActiveDocument.CurrentSelection.CopyFrom(createdSpheresModelItems);
      }
   }
}
