/*
 * Defines the command that opens the clash-to-issue window as a modeless window through the
 * injected window manager. It is enabled whenever the model information provider reports that a
 * viewpoint can be created. Like the other commands here, it re-queues itself through the
 * operation queue when called off the UI thread.
 */
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Utils;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.ViewModels;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using System.Threading;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Views.ClashToIssue;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Commands
{
    public class ClashToIssuesApplicationCommand : NavisworksClashApplicationCommand
    {
         private readonly IWindowManager windowManager;

        public ClashToIssuesApplicationCommand(
            JalsaBexViewModel viewModel,
            OperationQueueManager operationQueueManager,
            INavisworksVisibleClashSphere visibleClashSpheres,
            IWindowManager windowManager)
            : base(viewModel, operationQueueManager, Properties.Resources.ClashToIssueCommandText, visibleClashSpheres)
        {
            this.windowManager = windowManager;
            // CanExecute ignores its parameter and checks only whether the provider can create a
            // viewpoint.
            this.Command = new RelayCommand(this.OpenClashToIssue, x => this.NavisworksModelInformationProvider.CanCreateViewpoint);
        }


        private void OpenClashToIssue()
        {
            // Off the UI thread, the same method is re-queued from a thread-pool work item and
            // this call returns without opening anything.
            if (!this.UiDispatcher.CheckAccess())
            {
                ThreadPool.QueueUserWorkItem(
                    (o) =>
                {
                    this.OperationQueueManager.EnqueueOperation(this.OpenClashToIssue);
                });
                return;
            }

            windowManager.ShowModelessWindow<ClashToIssueWindow, ClashToIssueViewModel>();
        }
    }
}
