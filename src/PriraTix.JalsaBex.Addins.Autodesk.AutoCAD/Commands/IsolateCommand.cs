/*
 * Isolates, in the active AutoCAD drawing, the elements saved as selected in an issue's current
 * viewpoint. The command is enabled only when the base checks pass, the active view is supported
 * and the issue has selected elements. On execution it loads the selected-elements info, maps it
 * to ObjectIds and queues AutoCAD's own unisolate, selection and isolate steps.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using PriraTix.JalsaBex.Addins.Autodesk.AutoCAD.Helpers;
using PriraTix.JalsaBex.Addins.Common.Commands;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Properties;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;

namespace PriraTix.JalsaBex.Addins.Autodesk.AutoCAD.Commands
{
    /// <summary>
    /// Application Command to Highlight the AutoCAD Viewport.
    /// </summary>
    public class IsolateCommand : AutoCadApplicationCommand
    {
        public IsolateCommand(JalsaBexViewModel rootViewModel)
            : base(rootViewModel)
        {
            Command = new RelayCommand<IssueViewModel>(ExecuteInvokeIsolate, CanIsolate);
        }

        private bool CanIsolate(IssueViewModel issueVm)
        {
            return this.CanExecuteCommandBase() && IsActiveViewSupported() && HasSelectedElements(issueVm);
        }

        private void ExecuteInvokeIsolate(IssueViewModel issueVm)
        {
            // The returned task is not awaited, so every failure has to be caught and reported
            // inside ExecuteInvokeIsolateAsync.
            this.ExecuteInvokeIsolateAsync(issueVm).ConfigureAwait(false);
        }

        private async Task ExecuteInvokeIsolateAsync(IssueViewModel issueVm)
        {
            // Repeats the CanIsolate check, so a direct call while the command is disabled does
            // nothing.
            if (CanIsolate(issueVm) == false)
            {
                return;
            }

            try
            {

                // Selected-elements info must be loaded into the viewpoint before
                // SelectedElementsInfo is read on the next line.
                await issueVm.CurrentViewpoint.LoadSelectedElementsInfo(null);

                IsolateElements(issueVm.CurrentViewpoint.SelectedElementsInfo);
            }
            catch (Exception exception)
            {
                RootViewModel.DisplayUnhandledException(Resources.Error_Unexpected, exception);
            }
        }

        private static void IsolateElements(SelectedElementsInfo selectedElementsInfos)
        {
            Document autoCadActiveDocument = DocumentHelper.GetActiveDocument();
            List<ObjectId> objIds = ModelObjectsHelper.GetObjectIdFromSelectedElements(selectedElementsInfos);

            // If no ObjectIds come back from the saved selection, a warning is shown and the
            // drawing is left untouched.
            if (objIds.Count > 0)
            {
                try
                {
                    // SendStringToExecute is used instead of Editor.Command to allow commands to
                    // be executed while commands are already executing.
                    // https://forums.autodesk.com/t5/net/isolateobjets/td-p/5101002
                    autoCadActiveDocument.SendStringToExecute("UNISOLATEOBJECTS ", false, false, true);

                    // UNISOLATEOBJECTS is queued first to end any earlier isolation. The pickfirst
                    // selection is then set to these ObjectIds, and ISOLATEOBJECTS is queued to
                    // act on that selection. The trailing space in each command string acts as
                    // Enter.
                    autoCadActiveDocument.Editor.SetImpliedSelection(objIds.ToArray());

                    autoCadActiveDocument.SendStringToExecute("ISOLATEOBJECTS ", false, false, true);
                }
                catch (System.Exception objException)
                {
                    MessageBox.Show(string.Format(Autodesk.AutoCAD.Addin.Properties.Resources.IsolateException, objException.Message));
                }
            }
            else
            {
                MessageBox.Show(Resources.IsolateElementsCommand_Warning_NoElementFound, Resources.IsolateElementsCommand_Warning_NoElementFoundTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
    }
}
