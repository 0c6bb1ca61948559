/*
 * Isolates a given set of model items in the active document: they become the selection, stay
 * visible, and everything else is hidden. When the issue's current viewpoint matches a clash and
 * the user setting for billboards is on, that clash's sphere model stays visible too. Isolate
 * reports one progress step and returns early when there is no active document or no items.
 */
using Autodesk.Navisworks.Api;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using System.Collections.Generic;
using System.Linq;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Utils
{
    public class ElementsIsolator
    {
        private readonly JalsaBexViewModel rootViewModel;
        private readonly IssueViewModel issueVm;
        private readonly List<ModelItem> modelItems;
        /// <summary>
        /// These read through the view models on each access, so they reflect the current viewpoint
        /// and user settings at the time Isolate runs.
        /// </summary>
        private ViewpointViewModel ViewpointVm => issueVm.CurrentViewpoint;
        private UserAddinSettings AddinSettings => rootViewModel.CurrentUser.UserAddinSettings;

        public ElementsIsolator(JalsaBexViewModel rootViewModel, IssueViewModel issueVm, List<ModelItem> itemsToIsolate)
        {
            this.rootViewModel = rootViewModel;
            this.issueVm = issueVm;
            this.modelItems = itemsToIsolate;
        }

        public void Isolate(ProgressViewModel progressViewModel)
        {
            var activeDocument = Application.ActiveDocument;

            if (activeDocument is null || modelItems.Any() is false)
            {
                return;
            }

            progressViewModel.ReportProgress.ChangeCurrentStep(
                string.Format(Resources.Progress_IsolateElementsCommand_IsolatingElementsStep, modelItems.Count));
            
            var modelItemsCollection = new ModelItemCollection();

            modelItemsCollection.AddRange(modelItems);
            // Clearing first makes the selection exactly the given items instead of adding them to
            // whatever was selected before.
            activeDocument.CurrentSelection.Clear();
            activeDocument.CurrentSelection.AddRange(modelItemsCollection);

            var currentClashes = issueVm.GetAllAvailableClashes();
            // Matching on the viewpoint id links the issue's current viewpoint to its clash. A
            // null clash list or no match skips the sphere step.
            var issueClash = currentClashes?.FirstOrDefault(c => c.IssueViewpointId == ViewpointVm.Viewpoint.Id);

            if (issueClash is not null && AddinSettings.ShowClashSpheresAsBillboardsInsteadOfSpheres)
            {
                var spheresModel = ((VisibleClashSpheres)rootViewModel.VisibleClashSpheres).GetSphereModelForClash(issueClash.UniqueId);

                if (spheresModel != null)
                {
                    modelItemsCollection.Add(spheresModel.RootItem);
                }
            }

            // Resetting first unhides everything, so items hidden by an earlier isolation come
            // back before this one is applied.
            activeDocument.Models.ResetAllHidden();
            activeDocument.Models.SetHidden(modelItemsCollection, false);

            NavisworksHelpers.SetSelectedItems(modelItemsCollection);

            // Invert changes the same collection so it holds every other item in the document, and
            // those items are then hidden. This is why the selection has to be set before this
            // line.
            modelItemsCollection.Invert(activeDocument);
            activeDocument.Models.SetHidden(modelItemsCollection, true);
        }
    }
}
