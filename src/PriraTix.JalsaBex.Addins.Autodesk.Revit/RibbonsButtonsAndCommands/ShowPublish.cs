/*
 * While the loaded JalsaBexApp reports a publish in progress, only a warning is shown. Otherwise
 * the publish window opens modally, and closing it without accepting returns Cancelled. After
 * acceptance the app's IsPublishing flag is set and Publish runs as a task, whose continuation
 * clears the flag and reports failure or success through the dispatcher captured beforehand. The
 * command returns Succeeded without waiting for the publish.
 */
using System.Windows.Threading;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.Views;
using PriraTix.JalsaBex.Addins.Common;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels.Publishing;
using PriraTix.JalsaBex.Addins.Common.Views.Controls;
using Unity;
using IDialogService = PriraTix.JalsaBex.Addins.Common.Interfaces.IDialogService;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.RibbonsButtonsAndCommands;

/// <summary>
/// Opens the publish window; once accepted, exports the sheets and the IFC models in Revit and uploads them in the background.
/// </summary>
[Transaction(TransactionMode.Manual)]
public class ShowPublish : IExternalCommand
{
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        // Null when the app is not among the loaded applications; then the in-progress check and
        // the flag are skipped.
        var app = commandData.Application.LoadedApplications.OfType<JalsaBexApp>().FirstOrDefault();
        var dialogService = IocContainer.Instance.Resolve<IDialogService>();
        if (app is { IsPublishing: true })
        {
            dialogService.ShowModalMessage(new ShowMessageEventArgs(Common.Properties.Resources.PublishInProgressOnButtonClick_Warning,
                Common.Properties.Resources.PublishWindow_Title, MessageType.Warning, MessageButton.OK, 200));
            return Result.Succeeded;
        }

        var viewModel = IocContainer.Instance.Resolve<PublishViewModelBase>();
        if (!IocContainer.Instance.Resolve<IWindowManager>().ShowModalWindow<RevitPublishWindow>(viewModel))
        {
            return Result.Cancelled;
        }

        if (app is not null)
        {
            app.IsPublishing = true;
        }

        // Captured on the command's thread, since the continuation can run elsewhere and the
        // dialogs must be shown through this dispatcher.
        var dispatcher = Dispatcher.CurrentDispatcher;
        viewModel.Publish().ContinueWith(task =>
        {
            if (app is not null)
            {
                // The flag is cleared before any message appears, whether the publish failed or
                // not.
                app.IsPublishing = false;
            }

            if (task.IsFaulted)
            {
                // Invoke holds the continuation until the viewer closes. The inner exception's
                // message is preferred because the task wraps failures in an AggregateException.
                dispatcher.Invoke(() => new ExceptionViewer(task.Exception.InnerException?.Message ?? task.Exception.Message, task.Exception).ShowDialog());
            }
            else
            {
                // ContextIdle delays the success message until the dispatcher has no more urgent
                // work.
                dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
                    dialogService.ShowModalMessage(new ShowMessageEventArgs(Common.Properties.Resources.PublishWindow_UploadInBackground,
                        Common.Properties.Resources.PublishWindow_Title, MessageType.Information, MessageButton.OK, 200))));
            }
        });

        // Succeeded here means the publish was started, not that it finished.
        return Result.Succeeded;
    }
}
