/*
 * Shows and hides objects in the active drawing to match the hidden elements saved with an issue's
 * current viewpoint. Execution loads the hidden-elements info and first makes every currently
 * hidden object visible. It then selects the saved hidden elements and queues AutoCAD's
 * HIDEOBJECTS on them. Before that, UNISOLATEOBJECTS is queued only when the visibility change
 * returned false.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using PriraTix.JalsaBex.Addins.Autodesk.AutoCAD.Helpers;
using PriraTix.JalsaBex.Addins.Common.Commands;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Properties;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using System;
using System.Collections.Generic;
using System.Windows;

namespace PriraTix.JalsaBex.Addins.Autodesk.AutoCAD.Commands
{
    public class RestoreElementsVisibilityCommand : AutoCadApplicationCommand
    {
        public RestoreElementsVisibilityCommand(JalsaBexViewModel rootViewModel)
            : base(rootViewModel)
        {
            Command = new RelayCommand<IssueViewModel>(this.InvokeRestoreElementsVisibility, this.CanRestoreElementsVisibility);
        }

        private static void RestoreElementsVisibility(HiddenElementsInfo hiddenElementsInfo)
        {
            Document autoCadActiveDocument = DocumentHelper.GetActiveDocument();

            // change current Hidden objs to Visible
            bool isUnisolateCommand = ModelObjectsHelper.ChangeObjectVisibility(ModelObjectsHelper.GetHiddenObjects(), true);
            List<ObjectId> objIds = ModelObjectsHelper.GetObjectIdFromHiddenElements(hiddenElementsInfo);

            // The saved hidden elements are mapped to ObjectIds. When none map, the method ends
            // after the visibility reset and nothing is hidden.
            if (objIds.Count > 0)
            {
                try
                {
                    // SendStringToExecute is used instead of Editor.Command to allow commands to
                    // be executed while commands are already executing.
                    // https://forums.autodesk.com/t5/net/isolateobjets/td-p/5101002
                    if (isUnisolateCommand == false)
                    {
                        // Queued only when ChangeObjectVisibility returned false; the trailing
                        // space acts as Enter.
                        autoCadActiveDocument.SendStringToExecute("UNISOLATEOBJECTS ", false, false, true);
                    }

                    // The pickfirst selection is set to the saved ObjectIds so that the queued
                    // HIDEOBJECTS hides those objects.
                    autoCadActiveDocument.Editor.SetImpliedSelection(objIds.ToArray());

                    autoCadActiveDocument.SendStringToExecute("HIDEOBJECTS ", false, false, true);
                }
                catch (System.Exception)
                {
                    MessageBox.Show(Autodesk.AutoCAD.Addin.Properties.Resources.HideObjectsException);
                }
            }
        }

        /// <summary>
        /// As an async void handler it cannot pass failures back to the caller, so the try block
        /// covers the availability check, the load and the restore.
        /// </summary>
        private async void InvokeRestoreElementsVisibility(IssueViewModel issueVm)
        {
            try
            {
                if (this.CanRestoreElementsVisibility(issueVm) == false)
                {
                    return;
                }
                
                var viewpointVm = issueVm.CurrentViewpoint;
                
                // Hidden-elements info is loaded before it is read. If it is still null
                // afterwards, nothing in the drawing changes.
                await viewpointVm.LoadHiddenElementsInfo(null);

                if (viewpointVm.HiddenElementsInfo != null)
                {
                    RestoreElementsVisibility(viewpointVm.HiddenElementsInfo);
                }
            }
            catch (Exception exception)
            {
                RootViewModel.DisplayUnhandledException(Resources.Error_Unexpected, exception);
            }
        }
    }
}
