/*
 * Isolates an issue's saved elements in the active view and can add the clash sphere for the
 * issue's current viewpoint. Isolate does nothing for a null document or an empty list. Otherwise
 * IsolateElements copies the ids and may append the sphere id. It then, in one transaction, clears
 * the selection, turns off temporary hide/isolate, zooms to and isolates the ids, and selects
 * them.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.Utils;
using PriraTix.JalsaBex.Addins.Common;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Utils
{
    public class ElementsIsolator
    {
        readonly JalsaBexViewModel rootViewModel;
        readonly IssueViewModel issueVm;
        readonly List<ElementId> itemsToIsolate;

        public ElementsIsolator(JalsaBexViewModel rootViewModel, IssueViewModel issueVm, List<ElementId> itemsToIsolate)
        {
            this.rootViewModel = rootViewModel;
            this.issueVm = issueVm;
            this.itemsToIsolate = itemsToIsolate;
        }

        public static ShowMessageEventArgs CreateNoElementFoundMessage()
        {
            return new ShowMessageEventArgs(
                Common.Properties.Resources.IsolateElementsCommand_Warning_NoElementFound,
                Common.Properties.Resources.IsolateElementsCommand_Warning_NoElementFoundTitle,
                MessageType.Warning, MessageButton.OK, 200);
        }

        public void Isolate(UIDocument actualDocument)
        {
            if (actualDocument == null || itemsToIsolate.Count == 0)
            {
                return;
            }

            IsolateElements(actualDocument);
        }

        

        private void IsolateElements(UIDocument uiDoc)
        {
            // Working on a copy leaves the stored list unchanged, so a sphere id added below does
            // not pile up across repeated Isolate calls.
            var itemToIsolates = new List<ElementId>(itemsToIsolate);
            // The sphere is added only when the user's ShowClashPinpoint setting is on and the
            // issue has a clash.
            if (rootViewModel.CurrentUser.UserAddinSettings.ViewInModelSettings.ShowClashPinpoint &&
                issueVm.HasClash)
            {
                AddClashSphere(itemToIsolates);
            }

            using (var transaction = uiDoc.Document.StartTransaction("Isolate saved elements"))
            {
                View activeView = uiDoc.ActiveView;
                uiDoc.Selection.SetElementIds(new List<ElementId>());
                // Any temporary hide/isolate already on the view is turned off before the new
                // isolation is applied.
                activeView.DisableTemporaryViewMode(TemporaryViewMode.TemporaryHideIsolate);
                RevitHelpers.ZoomToAndIsolateElements(uiDoc, itemToIsolates);
                uiDoc.Selection.SetElementIds(itemToIsolates);
                transaction.Commit();
            }
        }

        private void AddClashSphere(List<ElementId> itemToIsolates)
        {
            // Picks the first clash whose IssueViewpointId matches the current viewpoint. If there
            // is none, nothing is added.
            var revitClash = issueVm.GetAllAvailableClashes().FirstOrDefault(c =>
                c.IssueViewpointId == issueVm.CurrentViewpoint.ViewpointId);

            if (revitClash == null)
            {
                return;
            }

            try
            {
                // The sphere is looked up in CreatedClashSpheres by the clash's UniqueId, and its
                // id joins the list only if found. Exceptions from the lookup are caught, so a
                // missing sphere never stops the isolation itself.
                var cloudClashInstance = CreatedClashSpheres.Instance.FindByKey(revitClash.UniqueId);
                if (cloudClashInstance != null)
                {
                    itemToIsolates.Add(cloudClashInstance.Id);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
