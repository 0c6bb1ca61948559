/*
 * Moves the Navisworks view to an issue's current viewpoint. The CanExecute predicate enforces up
 * to four checks, each switched on or off by flags read live from an injected validator view
 * model: a non-null viewpoint, a non-empty camera position and direction, an open document, and a
 * view type other than None. Execution must run on the thread that constructed the command. It
 * re-checks the predicate, then hands the issue to a disposable operations handler that performs
 * the navigation.
 */
using Autodesk.Navisworks.Api;
using PriraTix.JalsaBex.Addins.Common.Commands;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.Utils;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Utils;
using System;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Commands
{
   public class ViewInModelCommand : NavisworksApplicationCommand
   {
      private readonly ViewInModelValidatorViewModel viewInModelValidatorViewModel;
      private bool CheckViewType => viewInModelValidatorViewModel.CheckViewType;
      private bool CheckNavisworksDocument => viewInModelValidatorViewModel.CheckDocumentIsOpen;
      private bool CheckCameraInformation => viewInModelValidatorViewModel.CheckCameraInformation;
      private bool CheckViewpointNullState => viewInModelValidatorViewModel.CheckViewpointNullState;

      public ViewInModelCommand(JalsaBexViewModel viewModel, OperationQueueManager operationQueueManager, ViewInModelValidatorViewModel viewInModelValidatorViewModel)
         : base(viewModel, operationQueueManager, null)
      {
         Command = new RelayCommand<IssueViewModel>(NavigateToIssue, CanNavigateToIssue);
         this.viewInModelValidatorViewModel = viewInModelValidatorViewModel;
      }

      private bool CanNavigateToIssue(IssueViewModel obj)
      {
         var viewpoint = obj?.CurrentViewpoint?.Viewpoint;
         if (CheckViewpointNullState && viewpoint == null)
         {
            return false;
         }

         // This check is skipped for a null viewpoint. With the null check switched off, a missing
         // viewpoint passes this stage.
         if (CheckCameraInformation && viewpoint != null)
         {
            var camerainfo = viewpoint.CameraInformation;
            if (camerainfo.Position.IsEmpty || camerainfo.Direction.IsEmpty)
            {
               return false;
            }
         }

         if (CheckNavisworksDocument && !HasDocumentOpened())
         {
            return false;
         }

         // && binds tighter than ||. With view type checking off, this returns true; with it on, a
         // null viewpoint or ViewType.None returns false.
         return !CheckViewType || viewpoint != null && viewpoint.ViewType != Data.ExternalServiceObjects.ViewType.None;
      }

      private void NavigateToIssue(IssueViewModel issueVm)
      {
         // UiDispatcher is the dispatcher captured at construction. A call from any other thread
         // throws instead of being marshalled.
         if (!UiDispatcher.CheckAccess())
         {
            throw new InvalidOperationException("This method must be called on the main thread.");
         }

         // The predicate is re-checked because Execute can be called directly without CanExecute
         // having been consulted.
         if (!CanNavigateToIssue(issueVm))
         {
            return;
         }

         // The using declaration disposes the handler whether ExecuteViewInModel returns or
         // throws.
         using var viewInModelOperationHandler = new ViewInModelOperationsHandler(issueVm, ViewModel, OperationQueueManager);
         viewInModelOperationHandler.ExecuteViewInModel();
      }
   }
}
