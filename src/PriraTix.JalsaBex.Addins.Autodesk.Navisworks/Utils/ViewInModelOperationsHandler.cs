/*
 * Reproduces a JalsaBex issue's viewpoint in the active Navisworks document according to the
 * current user's View in Model settings: camera, view and clash pinpoints, sectioning, and element
 * visibility or isolation. The constructor opens a progress window at once. It also prepares a
 * lazily loaded list of the viewpoint's related model items, which is fetched once and shared by
 * the camera zoom, section box and isolation steps. ExecuteViewInModel runs the steps in a fixed
 * order. Dispose closes the progress window that the constructor opened.
 */
using Autodesk.Navisworks.Api;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Commands;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.Utils;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using JalsaBex.Common.Threading;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using Application = Autodesk.Navisworks.Api.Application;
using Point3D = Autodesk.Navisworks.Api.Point3D;
using Viewpoint = Autodesk.Navisworks.Api.Viewpoint;
using SectionBox = PriraTix.JalsaBex.Data.ExternalServiceObjects.SectionBox;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Utils
{
    public sealed class ViewInModelOperationsHandler : IViewInModelOperationsHandler, IDisposable
    {
        /// <summary>
        /// Name of the saved viewpoint used as a camera template. It is looked for, and created if
        /// needed, only at the root of the saved viewpoints tree.
        /// </summary>
        private const string JALSABEX_VIEWPOINT_NAME = "Telrevex Konekt Viewpoint";
        private readonly JalsaBexViewModel rootViewModel;
        private readonly ICommand restoreElementsVisibilityCommand;
        private readonly IssueViewModel issueVm;
        /// <summary>
        /// Resolved on first use of RelatedElements. When no setting needs the elements, the search
        /// never runs.
        /// </summary>
        private readonly Lazy<List<ModelItem>> relatedElementsLazy;
        /// <summary>
        /// Progress context opened in the constructor, which stays open until Dispose.
        /// </summary>
        private ProgressWorkerUIContext activeProgressUiContext;
        private readonly ProgressViewModel progressViewModel;

        /// <summary>
        /// These settings are read through the current user on every access, not cached.
        /// </summary>
        private global::JalsaBex.Common.WebAPI.Models.Model.v2.UserViewInModelSettings UserViewInModelSettings => rootViewModel.CurrentUser.UserAddinSettings.ViewInModelSettings;

        private bool FilterIssueListOnSectioning => rootViewModel.CurrentUser.UserAddinSettings.FilterIssueListOnSectioning;

        private bool KeepSectioningWhenFilteringIssues => rootViewModel.CurrentUser.UserAddinSettings.KeepSectioningWhenFilteringIssues;

        private ViewpointViewModel ViewpointViewModel => issueVm.CurrentViewpoint;

        private List<ModelItem> RelatedElements => relatedElementsLazy.Value;

        public ViewInModelOperationsHandler(IssueViewModel issueForViewInModel, JalsaBexViewModel rootViewModel, OperationQueueManager operationQueueManager)
        {
            this.rootViewModel = rootViewModel;
            issueVm = issueForViewInModel;
            restoreElementsVisibilityCommand = new RestoreElementsVisibilityCommand(this.rootViewModel, operationQueueManager);
            // The progress window appears as soon as the handler is built, before any view step
            // runs.
            progressViewModel = BeginProgressDialog();
            relatedElementsLazy = new Lazy<List<ModelItem>>(() => ViewpointElementsFetcher.GetSelectedItemsFromViewpointViewModel(ViewpointViewModel, progressViewModel));
        }

        public void ExecuteViewInModel()
        {
            // RelatedElements is loaded by whichever step needs it first: the camera zoom, the
            // section box from elements, or isolation.
            ApplyViewpointCamera();
            RestoreViewPinpoints();
            RestoreClashPinpoints();
            RestoreSectioningInformation();
            RestoreElementsVisibility();
            IsolateElements();
        }

        private void RestoreViewPinpoints()
        {
            rootViewModel.ShowAllViewPinpointsCommand.ExecuteIfAvailable(new List<IssueViewModel> {issueVm});
        }

        private ProgressViewModel BeginProgressDialog()
        {
            ProgressViewModel progressVm = new ProgressViewModel(new CancellationTokenSource()) {Title = Resources.Progress_ViewInModelOperation_Title, CurrentStep = Resources.Progress_PreparingStep, IsMarquee = true};
            activeProgressUiContext = ProgressWorkerUIContext.BeginProgress(Application.Gui.MainWindow.Handle, progressVm);
            return progressVm;
        }

        private void ApplyViewpointCamera()
        {
            // The saved camera is always applied first. Zooming to the related elements then
            // overrides it only when the user chose the selected-elements camera location and at
            // least one element was found.
            RestoreCameraInformation(ViewpointViewModel.Viewpoint.CameraInformation);
            if (UserViewInModelSettings.CameraLocation == global::JalsaBex.Common.WebAPI.Models.Model.v2.Enums.ViewInModelCameraLocationType.SelectedElements && RelatedElements.Any())
            {
                NavisworksHelpers.ZoomAroundModelItems(RelatedElements);
            }
        }

        private static void RestoreCameraInformation(CameraInformation cameraInformation)
        {
            Document activeDocument = Application.ActiveDocument;
            SavedViewpoint viewpointWithCamera = GetViewpointCreateIfNotExists(activeDocument, out var wasNewViewpointCreated);
            // The copy of the template viewpoint is edited and later copied into the current view.
            // originalPosition is the template's position, which the direction and up-vector
            // blocks put back.
            Viewpoint viewpoint = viewpointWithCamera.Viewpoint.CreateCopy();

            // Position
            PriraTix.JalsaBex.Data.ExternalServiceObjects.Point3D position = cameraInformation.Position;
            PriraTix.JalsaBex.Data.ExternalServiceObjects.Point3D direction = cameraInformation.Direction;
            PriraTix.JalsaBex.Data.ExternalServiceObjects.Point3D upVector = cameraInformation.UpVector;
            Point3D originalPosition = viewpoint.Position;
            // Scales incoming lengths to document units. FOV is not scaled.
            double docUnitScale = NavisworksHelpers.GetDocUnitScaleFactor(activeDocument);
            switch (cameraInformation.CameraViewType)
            {
                // The default enum value leaves the template's projection and extents unchanged.
                case default(CameraViewType):
                    break;
                case CameraViewType.Orthographic:
                    viewpoint.Projection = ViewpointProjection.Orthographic;
                    if (cameraInformation.OrthoHeight is not null)
                    {
                        // OrthoHeight is scaled and doubled, so 5 with a scale of 0.3048 gives a
                        // HeightField of 3.048.
                        viewpoint.HeightField = (cameraInformation.OrthoHeight * docUnitScale * 2) ?? 1.0;
                    }
                    else
                    {
                        // Without OrthoHeight, a focal distance of 1 makes both extents equal
                        // ViewToWorldScale times the unit scale. For example, 20 with a scale of 1
                        // gives 20 by 20.
                        viewpoint.FocalDistance = 1;
                        double desiredExtent = cameraInformation.ViewToWorldScale * docUnitScale;
                        viewpoint.SetExtentsAtFocalDistance(desiredExtent, desiredExtent);
                    }
                    break;
                case CameraViewType.Perspective:
                    viewpoint.Projection = ViewpointProjection.Perspective;
                    if (cameraInformation.FOV is not null)
                    {
                        // FOV is applied to HeightField as is, without unit scaling.
                        viewpoint.HeightField = cameraInformation.FOV ?? 1.0;
                    }
                    else
                    {
                        // Without FOV, FieldOfView becomes the focal distance. The extents are
                        // taken from a new default Viewpoint given that same focal distance.
                        viewpoint.FocalDistance = cameraInformation.FieldOfView;
                        Viewpoint tempViewpoint = new Viewpoint();
                        tempViewpoint.FocalDistance = cameraInformation.FieldOfView;
                        viewpoint.SetExtentsAtFocalDistance(tempViewpoint.HorizontalExtentAtFocalDistance, tempViewpoint.VerticalExtentAtFocalDistance);
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(cameraInformation), cameraInformation.CameraViewType, "Unexpected camera view type.");
            }

            // Restore the camera location (PointAt will change the position in the viewpoint) - KEEP THIS NEXT BLOCK BEFORE THE POSITION RESTORE BLOCK!
            if (!direction.IsEmpty)
            {
                viewpoint.Position = new Point3D(0, 0, 0);
                // Aiming from the origin makes the X, Y and Z values act as a direction. Each one
                // is read with Value, so a missing component here throws
                // InvalidOperationException.
                viewpoint.PointAt(new Point3D(direction.X!.Value, direction.Y!.Value, direction.Z!.Value));
                viewpoint.Position = originalPosition;
            }

            // Restore the camera location (AlignUp will change the position in the viewpoint) - KEEP THIS NEXT BLOCK BEFORE THE POSITION RESTORE BLOCK!
            if (!upVector.IsEmpty)
            {
                viewpoint.Position = new Point3D(0, 0, 0);
                // The up vector uses the same move-to-origin step, and its components are read
                // with Value in the same way.
                viewpoint.AlignUp(new Vector3D(upVector.X!.Value, upVector.Y!.Value, upVector.Z!.Value));
                viewpoint.Position = originalPosition;
            }
            
            // Restore the camera position - KEEP THIS BLOCK IN THE END, AFTER THE DIRECTION AND UP VECTOR RESTORE BLOCKS!
            if (!position.IsEmpty)
            {
                // Position goes through the conversion helper, while direction and up vector are
                // used as raw components.
                viewpoint.Position = NavisworksHelpers.GetNavisworksPoint3D(position);
            }

            // Only the current view changes here. The saved template is left as it is unless it
            // was just created.
            activeDocument.CurrentViewpoint.CopyFrom(viewpoint);
            
            if (wasNewViewpointCreated)
            {
                // A newly created template is overwritten with the view just applied.
                activeDocument.SavedViewpoints.ReplaceFromCurrentView(viewpointWithCamera);
            }
        }

        private void RestoreElementsVisibility()
        {
            if (ViewpointViewModel is null)
            {
                return;
            }

            // Only KeepOnlyTheSelected hides elements through the command. IsolateTheSelected is
            // handled by IsolateElements, so at most one of the two acts.
            if (UserViewInModelSettings.ElementsVisibility == global::JalsaBex.Common.WebAPI.Models.Model.v2.Enums.ViewInModelElementsVisibilityType.KeepOnlyTheSelected)
            {
                restoreElementsVisibilityCommand.ExecuteIfAvailable(ViewpointViewModel);
            }
        }

        private void IsolateElements()
        {
            if (UserViewInModelSettings.ElementsVisibility == global::JalsaBex.Common.WebAPI.Models.Model.v2.Enums.ViewInModelElementsVisibilityType.IsolateTheSelected)
            {
                ElementsIsolator isolator = new ElementsIsolator(rootViewModel, issueVm, RelatedElements);
                // A second progress context on the same view model is opened just for isolation
                // and disposed when isolation ends.
                using (ProgressWorkerUIContext.BeginProgress(Application.Gui.MainWindow.Handle, progressViewModel))
                {
                    isolator.Isolate(progressViewModel);
                }
            }
        }

        private void RestoreSectioningInformation()
        {
            // When both sectioning filter settings are on, the current sectioning is restored and
            // the section box location setting is ignored.
            if (FilterIssueListOnSectioning && KeepSectioningWhenFilteringIssues)
            {
                NavisworksHelpers.RestoreCurrentSectioning();
                return;
            }

            // Any other section box location leaves sectioning untouched.
            if (UserViewInModelSettings.SectionBoxLocation == global::JalsaBex.Common.WebAPI.Models.Model.v2.Enums.ViewInModelSectionBoxLocationType.SavedWithViewpoint)
            {
                RestoreSectioningSavedWithViewpoint();
            }
            else if (UserViewInModelSettings.SectionBoxLocation == global::JalsaBex.Common.WebAPI.Models.Model.v2.Enums.ViewInModelSectionBoxLocationType.RelatedElements)
            {
                RestoreSectionBoxFromRelatedElements();
            }
        }

        private void RestoreSectioningSavedWithViewpoint()
        {
            // A missing viewpoint or view state counts as NoClipping, which falls to the default
            // branch.
            switch (ViewpointViewModel.Viewpoint?.ViewState?.ClipMode ?? ViewpointClipMode.NoClipping)
            {
                case ViewpointClipMode.SectionBox:
                    NavisworksHelpers.RestoreSectionBoxModel(Application.ActiveDocument, ViewpointViewModel.Viewpoint!.ViewState.SectionBox);
                    break;
                case ViewpointClipMode.ClipPlanes:
                    NavisworksHelpers.RestoreClipPlanesModel(Application.ActiveDocument, ViewpointViewModel.Viewpoint!.ViewState.ClipPlanes);
                    break;
                default: // deactivate the section box/clip planes
                    NavisworksHelpers.RestoreSectionBoxModel(Application.ActiveDocument, new SectionBox());
                    break;
            }
        }

        private void RestoreSectionBoxFromRelatedElements()
        {
            Document activeDocument = Application.ActiveDocument;
            // The current selection is replaced by the related elements even when there are none,
            // which leaves it empty.
            activeDocument.CurrentSelection.Clear();
            activeDocument.CurrentSelection.AddRange(RelatedElements);
            if (!RelatedElements.Any())
            {
                RestoreSectioningSavedWithViewpoint();
                return;
            }

            // The box is axis aligned, so rotation is zero. Center and size both pass through the
            // export conversion before the section box is applied.
            BoundingBox3D axisAlignedBoundingBox3D = activeDocument.CurrentSelection.SelectedItems.BoundingBox();
            SectionBox sectionBox = new SectionBox
            {
                Center = NavisworksHelpers.GetExportablePoint3D(activeDocument, axisAlignedBoundingBox3D.Center),
                Rotation = new PriraTix.JalsaBex.Data.ExternalServiceObjects.Point3D(0.0, 0.0, 0.0),
                Size = NavisworksHelpers.GetExportablePoint3D(activeDocument, axisAlignedBoundingBox3D.Size.ToPoint3D())
            };
            NavisworksHelpers.RestoreSectionBoxModel(activeDocument, sectionBox);
        }

        private void RestoreClashPinpoints()
        {
            if (UserViewInModelSettings.ShowClashPinpoint)
            {
                rootViewModel.ShowClashPinpointCommand.ExecuteIfAvailable(issueVm);
            }
        }

        private static SavedViewpoint GetViewpointCreateIfNotExists(Document document, out bool wasNewViewpointCreated)
        {
            // Only direct children of the root are searched. A viewpoint with this name inside a
            // folder is not found, so another one is created at the root.
            SavedViewpoint? savedViewpoint = GetSavedViewpointByDisplayName(document, JALSABEX_VIEWPOINT_NAME);
            wasNewViewpointCreated = false;
            if (savedViewpoint == null)
            {
                // The new template uses the monochrome render style and a default camera.
                SavedViewpoint newSavedViewpoint = new SavedViewpoint(new Viewpoint {RenderStyle = ViewpointRenderStyle.Monochrome }) { DisplayName = JALSABEX_VIEWPOINT_NAME };
                document.SavedViewpoints.AddCopy(document.SavedViewpoints.RootItem, newSavedViewpoint);
                // Looked up again so that the returned object is the one found in the document's
                // collection, not the local instance passed to AddCopy.
                savedViewpoint = GetSavedViewpointByDisplayName(document, JALSABEX_VIEWPOINT_NAME);
                wasNewViewpointCreated = true;
            }

            return savedViewpoint;
        }

        private static SavedViewpoint? GetSavedViewpointByDisplayName(Document document, string displayName)
        {
            // The first match wins when several root viewpoints share the name.
            return document.SavedViewpoints.RootItem.Children
                .OfType<SavedViewpoint>()
                .FirstOrDefault(x => x.DisplayName == displayName);
        }

        public void Dispose()
        {
            // Closes only the constructor's progress context. The isolation context is disposed by
            // its own using block.
            activeProgressUiContext?.Dispose();
        }
    }
}
