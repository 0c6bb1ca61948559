/*
 * Opens the publish window and starts the publish in the background. The command is enabled only
 * when a document is open, the issues list is available and the user has an Administrator or Write
 * role on the selected project. A shared tracker resolved from the container blocks a second
 * publish. The tracker is set once the window returns true. It is cleared after the publish task's
 * continuation has reported the outcome on the captured UI dispatcher, or when an exception is
 * caught.
 */
using System.Threading.Tasks;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Services.IfcPublishing;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.ViewModels;
using PriraTix.JalsaBex.Addins.Common;
using PriraTix.JalsaBex.Addins.Common.Exceptions;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Addins.Common.Views;
using System;
using System.Windows.Threading;
using Unity;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Commands
{
    public class OpenPublishWindowCommand : NavisworksApplicationCommand
    {
        private readonly IWindowManager windowManager;
        private readonly IDialogService dialogService;

        public OpenPublishWindowCommand(JalsaBexViewModel viewModel, OperationQueueManager operationQueueManager,
            IWindowManager windowManager, IDialogService dialogService)
            : base(viewModel, operationQueueManager, "")
        {
            this.windowManager = windowManager;
            this.dialogService = dialogService;
            Command = new RelayCommand(OpenPublishWindow, CanOpenPublishWindow);
        }

        /// <summary>
        /// All three checks must pass, and &amp;&amp; stops at the first false, so the role check
        /// runs only when a document is open and the issues list is available.
        /// </summary>
        private bool CanOpenPublishWindow(object obj) =>
            HasDocumentOpened() && IsIssuesListAvailable() && UserHasPermissionToPublish();

        private bool UserHasPermissionToPublish()
        {
            var selectedProject = ViewModel.SelectedProject;
            // A null project disables the command; only Administrator and Write allow publishing,
            // and any other role returns false.
            return selectedProject != null
                && (selectedProject.Role == Data.ExternalServiceObjects.HubProjectRole.Administrator
                    || selectedProject.Role == Data.ExternalServiceObjects.HubProjectRole.Write);
        }

        private void OpenPublishWindow()
        {
            Dispatcher dispatcher;
            var publishInProgressTracker = IocContainer.Instance.Resolve<IPublishInProgressTracker>();

            // A click while an earlier publish is still running only shows a warning; nothing is
            // opened or started.
            if (publishInProgressTracker.IsPublishInProgress)
            {
                dialogService.ShowModalMessage(new ShowMessageEventArgs(Common.Properties.Resources.PublishInProgressOnButtonClick_Warning,
                    Common.Properties.Resources.PublishWindow_Title, MessageType.Warning, MessageButton.Ok, 200));
                
                return;
            }
            
            try
            {
                var viewModel = IocContainer.Instance.Resolve<NavisworksPublishViewModel>();

                // A false result from the modal window returns before the tracker is set, so
                // nothing is published.
                if (!windowManager.ShowModalWindow<Views.PublishWindow>(viewModel))
                {
                    return;
                }

                publishInProgressTracker.SetPublishInProgress();
                // Captured here on the calling thread because the continuation below may run on
                // another thread, where Dispatcher.CurrentDispatcher would not be this dispatcher.
                dispatcher = Dispatcher.CurrentDispatcher;
                viewModel.Publish().ContinueWith(task =>
                {
                    OnPublishTaskContinuation(task, dispatcher);
                    // Runs after the reporting call returns. In the faulted case Invoke waits
                    // until the exception dialog is closed, so the publish counts as in progress
                    // until then.
                    publishInProgressTracker.SetPublishEnded();
                });
            }
            catch (System.Exception ex)
            {
                dialogService.DisplayUnhandledException(Resources.UnexpectedErrorTitle, ex);
                publishInProgressTracker.SetPublishEnded();
            }
        }

        private void OnPublishTaskContinuation(Task task, Dispatcher dispatcher)
        {
            if (task.IsFaulted && task.Exception != null)
            {
                // task.Exception is an AggregateException that wraps the publish failure; the
                // viewer is shown modally on the captured dispatcher.
                dispatcher.Invoke(() => new Common.Views.Controls.ExceptionViewer(task.Exception.Message, task.Exception).ShowDialog());
            }
            else
            {
                // BeginInvoke queues the message at ContextIdle priority and returns at once, so
                // the tracker is cleared before the user sees the message.
                dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
                {
                    dialogService.ShowModalMessage(new ShowMessageEventArgs(Common.Properties.Resources.PublishWindow_UploadInBackground,
                        Common.Properties.Resources.PublishWindow_Title, MessageType.Warning, MessageButton.Ok, 200));
                }));
            }
        }
    }
}
