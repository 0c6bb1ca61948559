/*
 * Brings the AutoCAD view to an issue's current viewpoint, shaped by the user's view-in-model
 * settings. Execution loads the viewpoint's selected-elements info, restores the saved camera and
 * optionally zooms to the selected elements. It then applies the section setting, using either the
 * saved sections or a box forced around the selection. Finally it either restores saved hidden
 * elements or isolates the selected ones through the root view model's isolate command.
 */
using PriraTix.JalsaBex.Addins.Autodesk.AutoCAD.Helpers;
using PriraTix.JalsaBex.Addins.Common.Commands;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Properties;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using System;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using JalsaBex.Common.WebAPI.Models.Model.v2.Enums;
using System.Windows;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using ViewpointClipMode = PriraTix.JalsaBex.Data.ExternalServiceObjects.ViewpointClipMode;

namespace PriraTix.JalsaBex.Addins.Autodesk.AutoCAD.Commands
{
    /// <summary>
    /// View In Model Command
    /// </summary>
    public class ViewInModelCommand : AutoCadApplicationCommand
    {
        private readonly RestoreElementsVisibilityCommand restoreElementsVisibilityCommand;

        /// <summary>
        /// Read through RootViewModel on every access, so a settings change takes effect on the
        /// next execution without rebuilding the command.
        /// </summary>
        private UserViewInModelSettings ViewInModelBehavior => RootViewModel.CurrentUser.UserAddinSettings.ViewInModelSettings;

        public ViewInModelCommand(JalsaBexViewModel rootViewModel)
            : base(rootViewModel)
        {
            Command = new RelayCommand<IssueViewModel>(this.ExecuteViewInModelAsync, this.CanExecuteViewInModel);
            // A private RestoreElementsVisibilityCommand does the hide/show step; isolation goes
            // through RootViewModel.IsolateElementsCommand instead.
            restoreElementsVisibilityCommand = new RestoreElementsVisibilityCommand(this.RootViewModel);
        }

        private bool CanExecuteViewInModel(IssueViewModel issueVm)
        {
            return HasBasicRequirementsForViewInModel(issueVm);
        }

        /// <summary>
        /// Async void, so all failures, including those from the await, must be caught here and
        /// routed to DisplayUnhandledException.
        /// </summary>
        private async void ExecuteViewInModelAsync(IssueViewModel issueVm)
        {
            try
            {

                await issueVm.CurrentViewpoint.LoadSelectedElementsInfo(null);
                SelectedElementsInfo selectedElementsInfos = issueVm.CurrentViewpoint.SelectedElementsInfo;

                // The saved camera is applied first so the optional zoom below can override it
                // when the setting asks for related elements.
                CameraInformationHelper.ShowView(issueVm.CurrentViewpoint.Viewpoint.CameraInformation);

                if (ViewInModelBehavior.CameraLocation == ViewInModelCameraLocationType.ZoomToRelatedElements)
                {
                    // With no selected-elements info the camera stays as saved. A failed zoom only
                    // shows a message, and the remaining steps still run.
                    if (selectedElementsInfos != null)
                    {
                        try
                        {
                            CameraInformationHelper.ZoomToSelectedElements(selectedElementsInfos);
                        }
                        catch (System.Exception)
                        {
                            MessageBox.Show(Autodesk.AutoCAD.Addin.Properties.Resources.ZoomToSelectedException);
                        }
                    }
                }

                // Sections are applied before visibility. RestoreElementsVisibility and
                // IsolateElements test the same ElementsVisibility setting for different values,
                // so at most one of them acts.
                RestoreClippingPlanes(issueVm.CurrentViewpoint, selectedElementsInfos);
                RestoreElementsVisibility(issueVm);
                IsolateElements(issueVm);
            }
            catch (Exception exception)
            {
                this.RootViewModel.DisplayUnhandledException(Resources.Error_Unexpected, exception);
            }
        }

        private void IsolateElements(IssueViewModel issueVm)
        {
            if (ViewInModelBehavior.ElementsVisibility == ViewInModelElementsVisibilityType.IsolateElements)
            {
                RootViewModel.IsolateElementsCommand.ExecuteIfAvailable(issueVm);
            }
        }

        private void RestoreElementsVisibility(IssueViewModel issueVm)
        {
            if (ViewInModelBehavior.ElementsVisibility == ViewInModelElementsVisibilityType.ShowHideSavedElements)
            {
                restoreElementsVisibilityCommand.ExecuteIfAvailable(issueVm);
            }
        }

        private void RestoreClippingPlanes(ViewpointViewModel viewpointVm, SelectedElementsInfo selectedElements)
        {
            // For example, with ForceSectionBoxAroundSelectedElement and zero selected elements,
            // the saved sections are used. Any other SectionBoxLocation value leaves existing
            // sections untouched.
            if (ViewInModelBehavior.SectionBoxLocation == ViewInModelSectionBoxLocationType.UseSavedSectionBoxOrPlan)
            {
                RestoreFromSaved(viewpointVm);
                return;
            }

            if (ViewInModelBehavior.SectionBoxLocation == ViewInModelSectionBoxLocationType.ForceSectionBoxAroundSelectedElement)
            {
                if (selectedElements != null && selectedElements.SelectedElements.Count > 0)
                {
                    RestoreFromSelected(selectedElements);
                    return;
                }

                RestoreFromSaved(viewpointVm);
            }
        }

        private static void RestoreFromSaved(ViewpointViewModel viewpointVm)
        {
            // Without a view state nothing is deleted, so existing sections in the drawing stay as
            // they are.
            if (viewpointVm?.Viewpoint?.ViewState == null)
            {
                return;
            }

            //  Manage section box and clipping plane section views.
            ViewpointClipMode clipMode = viewpointVm.Viewpoint?.ViewState?.ClipMode ?? ViewpointClipMode.None;

            // Delete or Deactivate the clipping planes and the section box. Even if None here it deletes any previous section.
            SectioningHelper.DeleteSectionBoxAndClippingPlanes();

            // After the delete above, None or any unlisted mode leaves the view without sections.
            // ClipPlanes and SectionBox each restore only their own saved data.
            switch (clipMode)
            {
                case ViewpointClipMode.ClipPlanes:
                    SectioningHelper.RestoreClippingPlanesIntoActiveView(viewpointVm.Viewpoint.ViewState.ClipPlanes);
                    break;
                case ViewpointClipMode.SectionBox:
                    SectioningHelper.RestoreSectionBoxIntoActiveView(viewpointVm.Viewpoint.ViewState.SectionBox);
                    break;
                default:
                    break;
            }
        }

        private static void RestoreFromSelected(SelectedElementsInfo selectedElements)
        {
            try
            {
                // First, delete the section box and clipping planes if any.
                SectioningHelper.DeleteSectionBoxAndClippingPlanes();
                // This overload builds the section box from the selected elements themselves, not
                // from saved view state. Any failure in the delete or the restore shows a message
                // and stops there.
                SectioningHelper.RestoreSectionBoxIntoActiveView(selectedElements);
            }
            catch (System.Exception)
            {
                MessageBox.Show(Autodesk.AutoCAD.Addin.Properties.Resources.SectionBoxAroundSelectedException);
            }
        }
    }
}
