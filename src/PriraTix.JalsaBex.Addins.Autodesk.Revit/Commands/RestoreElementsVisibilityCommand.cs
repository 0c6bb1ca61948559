/*
 * Brings an active 3D view's element visibility back to what an issue's current viewpoint
 * recorded. On invocation it rejects perspective views and loads the hidden-element info
 * asynchronously on the calling side. It then queues a Revit operation on the external event
 * handler. Inside one transaction, that operation first unhides every element currently hidden in
 * the view and then hides the saved elements found by unique id.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Properties;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using PriraTix.ComponentModel.Annotations.Extensions;
using JalsaBex.Common.BIMModeling;
using JalsaBex.Common.Guards;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Commands
{
    public class RestoreElementsVisibilityCommand : RevitApplicationCommand
    {
        public RestoreElementsVisibilityCommand(UIApplication uiApplication, JalsaBexViewModel mainWindowViewModel, ExternalEventHandler externalEventHandler) : base(uiApplication,
            mainWindowViewModel, externalEventHandler)
        {
            Command = new RelayCommand<IssueViewModel>(InvokeRestoreElementsVisibility, CanRestoreElementsVisibility);
        }

        /// <summary>
        /// This is async void, so the catch below is the only thing that reports failures from the
        /// load or the queuing.
        /// </summary>
        private async void InvokeRestoreElementsVisibility(IssueViewModel issueVm)
        {
            try
            {
                if (VerifyIfInPerspectiveView() == false && CanRestoreElementsVisibility(issueVm))
                {
                    var viewpointVm = issueVm.CurrentViewpoint;
                    // The info is loaded before queuing, so the Revit-side operation gets a
                    // finished object and never awaits.
                    await viewpointVm.LoadHiddenElementsInfo(null);
                    var hiddenElementsInfo = viewpointVm.HiddenElementsInfo;
                    // Only the loaded info is captured, not the view model, so the queued work is
                    // unaffected by later changes to the selected viewpoint.
                    ExternalEventHandler.EnqueueOperation((uiApp) => { RestoreElementsVisibility(uiApp, hiddenElementsInfo); });
                }
            }

            catch (Exception e)
            {
                ViewModel.DisplayUnhandledException(Resources.Error_Unexpected, e);
            }
        }

        /// <summary>
        /// Enabled only for an issue with a loaded viewpoint and a 3D active view; a missing issue
        /// or viewpoint gives false rather than an exception.
        /// </summary>
        private bool CanRestoreElementsVisibility(IssueViewModel obj)
        {
            return obj?.CurrentViewpoint?.Viewpoint is not null && IsActiveView3D();
        }

        private static void RestoreElementsVisibility(UIApplication uiApp, HiddenElementsInfo hiddenElementsInfo)
        {
            var stopWatch = Stopwatch.StartNew();
            var activeView = uiApp.ActiveUIDocument.ActiveView;
            // Returns early without opening a transaction when no view is active.
            if (activeView is null) return;
            var document = activeView.Document;

            // Flattens the ids of every hidden-element group and keeps only valid Revit unique
            // ids; this is null when no info or no groups were loaded, and then nothing is hidden
            // afterwards.
            var hiddenElements = hiddenElementsInfo?.HiddenElements?.SelectMany(x => x.ElementsId).Where(GuidConverter.IsValidRevitUniqueId).ToList();
            // The current hidden set is captured before the transaction starts, so the list passed
            // to the unhide below does not change while it is being applied.
            var activeViewHiddenElements = RevitHelpers.GetHiddenElements(document, activeView).Select(x => x.Id).ToList();
            using (Transaction tr = new Transaction(document))
            {
                tr.Start("Hide saved elements");
                // Unhiding first resets the view, so only the saved elements end up hidden, not
                // the saved set added to whatever was already hidden.
                if (activeViewHiddenElements.Count > 0)
                {
                    activeView.UnhideElements(activeViewHiddenElements);
                }

                if (hiddenElements is not null)
                {
                    RevitHelpers.HideElementsByUniqueId(document, activeView, hiddenElements);
                }
                // Both changes are committed together, so the reset and the re-hide take effect as
                // one step.
                tr.Commit();
            }
        }
    }
}
