/*
 * Builds a command that opens a modal issue window pre-filled with a viewpoint captured from the
 * active Navisworks view. CanExecute defers to the model information provider. Execution first
 * makes sure it is on the UI dispatcher thread. It then resolves the issue view model, captures a
 * viewpoint with snapshot and camera data, adds it to the issue header and shows the window.
 */
using System.Threading;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.ViewModels;
using PriraTix.JalsaBex.Addins.Common.Commands;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Addins.Common.Views;
using Unity;
using Resources = PriraTix.JalsaBex.Addins.Common.Properties.Resources;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Commands
{
    public class ActualViewToIssueApplicationCommand : NavisworksApplicationCommand
    {
        public ActualViewToIssueApplicationCommand(JalsaBexViewModel viewModel, OperationQueueManager operationQueueManager)
            : base(viewModel, operationQueueManager, Common.Properties.Resources.IssueFromActiveViewText)
        {
            this.Command = new RelayCommand(this.CreateIssueFromActiveView, CanCreateIssueFromActiveView);
        }

        #region CanExecute functions

        private bool CanCreateIssueFromActiveView(object obj)
        {
            return this.NavisworksModelInformationProvider.CanCreateViewpointFromActiveView;
        }

        #endregion CanExecute functions

        private void CreateIssueFromActiveView()
        {
            // Off the UI thread, a thread-pool work item hands this same method to the operation
            // queue and this call returns, so the code below runs only once the dispatcher check
            // passes.
            if (!this.UiDispatcher.CheckAccess())
            {
                ThreadPool.QueueUserWorkItem(
                    (o) =>
                {
                    this.OperationQueueManager.EnqueueOperation(this.CreateIssueFromActiveView);
                });
                return;
            }

            var vm = ApplicationCommand.ResolveService<Common.ViewModels.IssueFromActualViewViewModel>();
            // Asks for snapshot and camera information together, so the built viewpoint carries
            // both an image and a camera.
            var modelRequest = new ModelViewInformationRequested().IncludeSnapshotAndCameraInformation(true);
            ViewpointViewModel viewpointVm = this.NavisworksModelInformationProvider.BuildViewpointFromActiveView(modelRequest);
            vm.IssueHeaderViewModel.Viewpoints.Add(viewpointVm);

            var windowManager = IocContainer.Instance.Resolve<IWindowManager>();
            windowManager.ShowModalWindow<IssueInformationWindow>(vm);
        }
    }
}
