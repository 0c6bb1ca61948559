/*
 * Reproduces an issue's saved viewpoint in the active Revit document. ShowInModel checks the
 * viewpoint and queues all model work on the external event handler. A 3D viewpoint activates a
 * saved view or rebuilds one from the camera. It then frames the camera, clears selection and
 * temporary isolation, and restores the section box, clash sphere and element visibility or
 * isolation, zooming to elements as the user's view-in-model settings choose. A 2D viewpoint
 * reopens the saved plan, section or sheet, or falls back to a 3D representation built from the
 * camera; the viewpoint's element ids are fetched lazily once and shared by every step that needs
 * them.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.Utils;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Addins.Common.Views.Controls;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;

using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

using XYZ = Autodesk.Revit.DB.XYZ;
using ViewType = PriraTix.JalsaBex.Data.ExternalServiceObjects.ViewType;
using WebAPI = JalsaBex.Common.WebAPI;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Commands
{
    /// <summary>
    /// Exposes Command, bound to an IssueViewModel, so the UI can show an issue's current viewpoint
    /// in the model; Revit changes go through the ExternalEventHandler passed in.
    /// </summary>
    public class ViewInModelApplicationCommand : RevitApplicationCommand
    {
        /// <summary>
        /// Created once in the constructor with the same application, view model and handler; it is
        /// used only when the user's elements visibility setting is ShowHideSavedElements.
        /// </summary>
        private readonly RestoreElementsVisibilityCommand restoreElementsVisibilityCommand;

        public ViewInModelApplicationCommand(UIApplication uiApplication, JalsaBexViewModel mainWindowViewModel, ExternalEventHandler externalEventHandler)
        : base(uiApplication, mainWindowViewModel, externalEventHandler)
        {
            // Execution goes through ShowInModel, which repeats the CanShowInModel check because
            // the command can be executed without a prior can-execute query.
            this.Command = new RelayCommand<IssueViewModel>(ShowInModel, CanShowInModel);
            this.restoreElementsVisibilityCommand = new RestoreElementsVisibilityCommand(uiApplication, mainWindowViewModel, externalEventHandler);
        }

        /// <summary>
        /// Read through the current user on every access, so each step sees the settings as they
        /// are at that moment rather than a copy taken in the constructor.
        /// </summary>
        private WebAPI.Models.Model.v2.UserViewInModelSettings UserViewInModelSettings => ViewModel.CurrentUser.UserAddinSettings.ViewInModelSettings;

        private bool CanShowInModel(IssueViewModel obj)
        {
            // The null-conditional chain turns a null issue, a missing current viewpoint or a
            // missing viewpoint into false instead of an exception.
            var viewpoint = obj?.CurrentViewpoint?.Viewpoint;

            if (viewpoint is null)
            {
                return false;
            }

            // Needs a non-empty camera position and direction and a view type other than None; the
            // up vector is not checked here, and NavigateToViewPoint returns null itself when it
            // is empty.
            return !viewpoint.CameraInformation.Position.IsEmpty && !viewpoint.CameraInformation.Direction.IsEmpty && viewpoint.ViewType != ViewType.None;
        }

        private void ShowInModel(IssueViewModel issueVm)
        {
            // A true result from the base class perspective check stops the command before any
            // work is queued.
            if (VerifyIfInPerspectiveView() || !CanShowInModel(issueVm))
            {
                return;
            }

            // Captured before queuing, while the lazy element fetch inside the operation reads
            // issueVm.CurrentViewpoint only when it is first evaluated.
            var viewpoint = issueVm.CurrentViewpoint.Viewpoint;
            // The whole sequence runs as one queued operation on the external event handler
            // instead of directly from the UI call.
            this.ExternalEventHandler.EnqueueOperation(uiApp=>
            {
                // View types other than D3 and D2 fall through both branches, so nothing is done
                // for them.
                if (viewpoint.ViewType == ViewType.D3)
                {
                    // Lazy defers the element lookup until a step first reads Value (section box,
                    // perspective forcing, isolation or zoom), runs it at most once, and shares
                    // the same list with all those steps.
                    var viewpointElements = new Lazy<List<ElementId>>(() => ViewpointElementsFetcher.GetSelectedItemFromViewpointViewModel(issueVm.CurrentViewpoint, uiApp.ActiveUIDocument.Document));
                    // The view switch is queued as a separate operation, which receives the lazy
                    // element list so it can decide whether to force an orthogonal camera.
                    SetActiveViewFromViewpoint(viewpoint, viewpointElements);

                    // When the active view is not a View3D, for example a plan or section opened
                    // from the saved view id, the viewpoint is handled as 2D and none of the 3D
                    // steps below run.
                    if(!(uiApp.ActiveUIDocument.ActiveView is View3D activeView))
                    {
                        NavigateTo2DView(uiApp, viewpoint);
                        return;
                    }

                    // Order matters: selection and temporary isolation are cleared before the
                    // section box and visibility are restored, and zooming to elements comes last
                    // so it frames the final state.
                    ZoomAndCenterViewRectangle(uiApp.ActiveUIDocument, activeView, viewpoint.CameraInformation);
                    CleanView(uiApp.ActiveUIDocument, activeView);
                    RestoreSectionBox(issueVm, activeView, viewpointElements);
                    ShowClashSphere(issueVm);
                    RestoreElementsVisibility(issueVm);
                    IsolateElements(uiApp.ActiveUIDocument, issueVm, viewpointElements);
                    ZoomToSelectedElements(uiApp.ActiveUIDocument, viewpointElements, issueVm);
                }
                else if (viewpoint.ViewType == ViewType.D2)
                {
                    // Plans, sections and sheets are reopened directly; anything else is rebuilt
                    // as a 3D view from the camera.
                    NavigateTo2DView(uiApp, viewpoint);
                }
            });
        }

        private void SetActiveViewFromViewpoint(IssueViewpoint viewpoint, Lazy<List<ElementId>> viewpointElements)
        {
            this.ExternalEventHandler.EnqueueOperation(uiApp =>
            {
                // A view saved from a sheet instance resolves to the containing sheet, which then
                // takes the else branch below.
                var savedView = GetViewFromViewpointViewUniqueId(uiApp.ActiveUIDocument, viewpoint);
                if (savedView is null || savedView is View3D)
                {
                    // If the view was not found or type is View3D, we need to navigate to the viewpoint and recreate the view, starting new view assignments,
                    NavigateToViewPoint(uiApp, viewpoint, viewpointElements);
                }
                else
                {
                    //If the view was found, but it's not a 3D view, we open it.
                    uiApp.ActiveUIDocument.ActiveView = savedView;
                }
            });

        }

        /// <summary>
        /// Clears the selection by passing an empty id list, then turns off temporary hide/isolate
        /// only if it is active, inside its own transaction because this changes the view.
        /// </summary>
        private static void CleanView(UIDocument uiDoc, View3D view)
        {
            uiDoc.Selection.SetElementIds(new List<ElementId>());

            if (view.IsInTemporaryViewMode(TemporaryViewMode.TemporaryHideIsolate))
            {
                using var transaction = uiDoc.Document.StartTransaction("Disable TemporaryHideIsolate");
                view.DisableTemporaryViewMode(TemporaryViewMode.TemporaryHideIsolate);
                transaction.Commit();
            }
        }

        private void ZoomToSelectedElements(UIDocument document, Lazy<List<ElementId>> selectedElementIds, IssueViewModel issueVm)
        {
            // The conditions short-circuit, so the element list is fetched here only when the
            // camera setting is ZoomToRelatedElements; for example, that setting with three
            // elements, no clash pinpoint and ShowHideSavedElements visibility reaches the zoom.
            if (this.UserViewInModelSettings.CameraLocation != WebAPI.Models.Model.v2.Enums.ViewInModelCameraLocationType.ZoomToRelatedElements 
                || selectedElementIds.Value.Count == 0
                || (this.UserViewInModelSettings.ShowClashPinpoint && issueVm.HasClash) 
                || this.UserViewInModelSettings.ElementsVisibility == WebAPI.Models.Model.v2.Enums.ViewInModelElementsVisibilityType.IsolateElements)
            {
                // Only zoom to elements if the camera is set to zoom to the selected elements, and there are selected elements to zoom to.
                // If the clash is enabled, we will not zoom to the selected elements, as the camera will be zoomed to the clash sphere. Also, it's not possible to zoom to the spheres that are not visible in the view.
                // If the elements are going to be isolated, we dont need to zoom to them, as the camera will be zoomed to the isolated elements.
                return;
            }
            // The active view is taken before the helper runs, so the mode is switched off on that
            // same view afterwards.
            var activeView = document.ActiveView;
            // Zoom and the following mode change share one transaction, so both are committed
            // together.
            using var transaction = new Transaction(document.Document);
            transaction.Start("Zoom to show elements");
            RevitHelpers.ZoomToAndIsolateElements(document, selectedElementIds.Value);
            // Any temporary hide/isolate mode is turned off again before the commit, so the view
            // keeps the new framing but no temporary isolation.
            activeView.DisableTemporaryViewMode(TemporaryViewMode.TemporaryHideIsolate);
            transaction.Commit();
        }

        private void RestoreSectionBox(IssueViewModel issueVm, View3D view, Lazy<List<ElementId>> selectedElementIds)
        {
            // Reading Value here triggers the element fetch when the setting is
            // AroundSelectedElements; with no elements the viewpoint's own section box is used.
            if(this.UserViewInModelSettings.SectionBoxLocation == WebAPI.Models.Model.v2.Enums.ViewInModelSectionBoxLocationType.AroundSelectedElements && selectedElementIds.Value.Count > 0)
            {
                // If section box should be adjusted to fit selected elements, we disable it before continue because it could cause traversal chaos with the isolated elements modifications sequence.
                // Then, we create a section box and restore it to the model.
                DisableSectionBox(view.Document, view);

                // When no element has a bounding box in the view this returns null, and the code
                // falls through to the viewpoint's section box even though the box was already
                // disabled above.
                var elementsSectionBox = CreateSectionBox(view, selectedElementIds.Value);
                if (elementsSectionBox is not null)
                {
                    RevitHelpers.RestoreSectionBoxModel(view.Document, view, elementsSectionBox);
                    return;
                }
            }

            // Section box was prevously defined by the viewpoint section box or not defined at all.
            RevitHelpers.RestoreSectionBoxModel(view.Document, view, GetSectionFromIssueViewModel(issueVm));
        }

        /// <summary>
        /// Returns the viewpoint's stored section box only when its clip mode is SectionBox; a box
        /// stored under any other mode, or a missing view state, yields null.
        /// </summary>
        private static SectionBox GetSectionFromIssueViewModel(IssueViewModel issueVm)
        {
            var viewpoint = issueVm.CurrentViewpoint;
            var sectionBox = viewpoint.Viewpoint.ViewState?.SectionBox;
            if (viewpoint.Viewpoint.ViewState?.ClipMode != ViewpointClipMode.SectionBox)
            {
                sectionBox = null;
            }

            return sectionBox;
        }

        /// <summary>
        /// Builds the union of the elements' bounding boxes as seen in the given view, padded by
        /// 0.5 on every axis (Revit internal units are feet). Elements that are missing or have no
        /// box in the view are skipped, and null is returned when the list is empty or no box is
        /// found.
        /// </summary>
        private BoundingBoxXYZ CreateSectionBox(View view, List<ElementId> selectedElementIds)
        {
            // Elements are resolved in the active UI document's document, not through
            // view.Document.
            var doc = this.UiApplication.ActiveUIDocument.Document;

            if (selectedElementIds.Count == 0)
            {
                return null;
            }

            // Select is lazy, so FirstOrDefault stops at the first element that yields a box; that
            // box seeds the min and max values.
            var initialBoundXYZ = selectedElementIds.Select(id => doc.GetElement(id)?.get_BoundingBox(view)).FirstOrDefault(b => b is not null);
            if (initialBoundXYZ is null)
            {
                return null;
            }
            //Set default values
            var minX = initialBoundXYZ.Min.X;
            var minY = initialBoundXYZ.Min.Y;
            var minZ = initialBoundXYZ.Min.Z;
            var maxX = initialBoundXYZ.Max.X;
            var maxY = initialBoundXYZ.Max.Y;
            var maxZ = initialBoundXYZ.Max.Z;

            // The seed element is visited again in this loop, which is harmless because its values
            // cannot widen the extremes.
            foreach (var id in selectedElementIds)
            {
                var boundingBox = doc.GetElement(id)?.get_BoundingBox(view);
                if (boundingBox is null)
                {
                    continue;
                }

                // Each axis is widened independently: boxes (0,0,0)-(1,1,1) and (2,-1,0)-(3,0,4)
                // give min (0,-1,0) and max (3,1,4).
                if (boundingBox.Max.X > maxX)
                {
                    maxX = boundingBox.Max.X;
                }
                if (boundingBox.Max.Y > maxY)
                {
                    maxY = boundingBox.Max.Y;
                }
                if (boundingBox.Max.Z > maxZ)
                {
                    maxZ = boundingBox.Max.Z;
                }
                if (boundingBox.Min.X < minX)
                {
                    minX = boundingBox.Min.X;
                }
                if (boundingBox.Min.Y < minY)
                {
                    minY = boundingBox.Min.Y;
                }
                if (boundingBox.Min.Z < minZ)
                {
                    minZ = boundingBox.Min.Z;
                }
            }

            // With the example above, the padding turns the result into
            // (-0.5,-1.5,-0.5)-(3.5,1.5,4.5).
            var offset = new XYZ(0.5, 0.5, 0.5);

            return new BoundingBoxXYZ()
            {
                Min = new XYZ(minX, minY, minZ).Subtract(offset),
                Max = new XYZ(maxX, maxY, maxZ).Add(offset),
            };
        }
        
        private void RestoreElementsVisibility(IssueViewModel issueVm)
        {
            // Saved shown or hidden states are reapplied only for the ShowHideSavedElements
            // setting; under IsolateElements, IsolateElements runs instead.
            if(this.UserViewInModelSettings.ElementsVisibility == WebAPI.Models.Model.v2.Enums.ViewInModelElementsVisibilityType.ShowHideSavedElements)
            {
                restoreElementsVisibilityCommand.ExecuteIfAvailable(issueVm);
            }
        }
        
        private void IsolateElements(UIDocument uiDoc, IssueViewModel issueVm, Lazy<List<ElementId>> viewpointElements)
        {
            // Reading Value here forces the element fetch if no earlier step has done it.
            if(this.UserViewInModelSettings.ElementsVisibility == WebAPI.Models.Model.v2.Enums.ViewInModelElementsVisibilityType.IsolateElements)
            {
                var elementsIsolator = new ElementsIsolator(ViewModel, issueVm, viewpointElements.Value);
                elementsIsolator.Isolate(uiDoc);
            }
        }

        private void ShowClashSphere(IssueViewModel issueVm)
        {
            // Runs the view model's clash sphere command with the issue only when the pinpoint
            // setting is on, and this happens before visibility is restored.
            if (this.UserViewInModelSettings.ShowClashPinpoint)
            {
                ViewModel.ShowClashSphereCommand.ExecuteIfAvailable(issueVm);
            }
        }

        /// <summary>
        /// Points the dedicated orthogonal 3D view at the camera, activates it and frames it using
        /// the camera's ortho width and height.
        /// </summary>
        private static View3D NavigateToOrthogonalViewPoint(
            UIApplication app, CameraInformation v)
        {
            UIDocument uiDoc = app.ActiveUIDocument;
            Document doc = uiDoc.Document;

            XYZ viewDirection, upVector;
            // With both ortho sizes present, missing components get defaults before normalizing:
            // direction (null, null, -1) becomes (0, 1, -1) and normalizes to about (0, 0.707,
            // -0.707), while the up vector defaults to Z = 1.
            if (v.OrthoHeight.HasValue && v.OrthoWidth.HasValue)
            {
                viewDirection =
                    new XYZ(
                        v.Direction.X.GetValueOrDefault(0),
                        v.Direction.Y.GetValueOrDefault(1),
                        v.Direction.Z.GetValueOrDefault(0))
                        .Normalize();
                upVector =
                     new XYZ(
                        v.UpVector.X.GetValueOrDefault(0),
                        v.UpVector.Y.GetValueOrDefault(0),
                        v.UpVector.Z.GetValueOrDefault(1))
                        .Normalize();
            }
            else
            {
                // Without both ortho sizes the vectors are converted as stored, with no defaults
                // and no normalizing here.
                viewDirection = RevitUtils.GetRevitXYZ(v.Direction);
                upVector = RevitUtils.GetRevitXYZ(v.UpVector);
            }

            XYZ viewOrigin = RevitUtils.GetRevitXYZ(v.Position);

            ViewOrientation3D viewOrientation3D = RevitUtils.ConvertBasePoint(doc, viewOrigin, viewDirection, upVector, true);
            // The same helper-supplied orthogonal view is reoriented each time instead of creating
            // a new view.
            View3D view3D = RevitHelpers.GetJalsaBexOrthogonalView(uiDoc.Document);
            view3D.SetOrientation(viewOrientation3D);

            uiDoc.ActiveView = view3D;
            // Framing needs the view activated first, because ZoomAndCenterViewRectangle looks it
            // up among the open UI views.
            ZoomAndCenterViewRectangle(uiDoc, view3D, v);

            return view3D;
        }

        /// <summary>
        /// Rebuilds the 3D view from the camera and returns it. It returns null when direction,
        /// position or up vector is empty, or when any exception occurs, which is shown in an error
        /// dialog instead of propagating.
        /// </summary>
        private View3D NavigateToViewPoint(UIApplication app, IssueViewpoint viewpoint, Lazy<List<ElementId>> selectedElementIds)
        {
            try
            {
                var v = viewpoint.CameraInformation;
                var uiDoc = app.ActiveUIDocument;

                if (v.Direction.IsEmpty || v.Position.IsEmpty || v.UpVector.IsEmpty)
                {
                    return null;
                }

                View3D view3d;
                switch (v.CameraViewType)
                {
                    case CameraViewType.Orthographic:
                        view3d = NavigateToOrthogonalViewPoint(app, v);

                        break;
                    case CameraViewType.Perspective:
                        // A perspective camera is switched to an orthogonal view when
                        // ShouldForceOrthogonalViewPoint allows it; otherwise it opens as a
                        // perspective view.
                        view3d = ShouldForceOrthogonalViewPoint(viewpoint, selectedElementIds) ?
                            ForcePerspectiveToOrthogonalViewPoint(app, v) : 
                            NavigateToPerspectiveViewPoint(app, v);
                        break;
                    default:
                        // This exception is caught by the catch below, so an unknown camera type
                        // reaches the user as an error dialog and a null result.
                        throw new ArgumentOutOfRangeException(nameof(viewpoint), v.CameraViewType, "Unexpected camera view type.");
                }

                // Refreshes whichever view the branch above made active.
                RevitHelpers.ActivateAndRefreshView(uiDoc, uiDoc.ActiveView);

                return view3d;
            }
            catch (Exception ex)
            {
                new ExceptionViewer(Resources.Error_Unexpected, ex).ShowDialog();
                return null;
            }
        }

        private bool ShouldForceOrthogonalViewPoint(IssueViewpoint viewpoint, Lazy<List<ElementId>> viewpointElements)
        {
            // Requires the user's view type setting to be Orthogonal and either sectioning on the
            // viewpoint or at least one element; the 2D fallback passes null for the elements, so
            // only sectioning counts there.
            return UserViewInModelSettings.ViewType == WebAPI.Models.Model.v2.Enums.ViewInModelViewType.Orthogonal
                    && (viewpoint.HasSectioningEnabled() || (viewpointElements is not null && viewpointElements.Value.Count > 0));
        }

        /// <summary>
        /// Converts a perspective camera to an orthogonal camera and navigates the Revit view to associated viewpoint.
        /// This approach is necessary because attempting to activate a perspective view while a section box is enabled will result in an exception.
        /// </summary>
        /// <param name="app">The <see cref="UIApplication"/> representing the current UI application session.</param>
        /// <param name="cameraInformation">Camera information.</param>
        /// <returns>The generated view.</returns>
        private static View3D ForcePerspectiveToOrthogonalViewPoint(UIApplication app, CameraInformation cameraInformation)
        {
            // The measuring is done inside a rolled-back transaction group, so the navigation
            // below starts from an unchanged document.
            CameraInformation converted = ConvertPerspectiveToOrthogonal(app.ActiveUIDocument.Document, cameraInformation);
            return NavigateToOrthogonalViewPoint(app, converted);
        }

        private static void ZoomAndCenterViewRectangle(UIDocument uidoc, View3D activeView, CameraInformation v)
        {
            // Only orthographic cameras are framed; perspective cameras keep the framing from
            // their orientation.
            if (v.CameraViewType != CameraViewType.Orthographic)
                return;

            // Each ortho size falls back to ViewToWorldScale when missing and is converted to
            // feet, the unit of the view vectors.
            var widthInFeet = (v.OrthoWidth ?? v.ViewToWorldScale).ToFeet();
            var heightInFeet = (v.OrthoHeight ?? v.ViewToWorldScale).ToFeet();

            // The rectangle is centered on the view origin and extends the full height along the
            // up direction and the full width along the right direction in each sense, so a width
            // of 3 spans 6 across.
            var xyzTL = activeView.Origin
                .Add(activeView.UpDirection.Multiply(heightInFeet))
                .Subtract(activeView.RightDirection.Multiply(widthInFeet));
            var xyzBR = activeView.Origin
                .Subtract(activeView.UpDirection.Multiply(heightInFeet))
                .Add(activeView.RightDirection.Multiply(widthInFeet));

            // First throws InvalidOperationException when the view is not among the document's
            // open UI views, so the view must be active before this call.
            var view = uidoc.GetOpenUIViews().First(view => view.ViewId == activeView.Id);

            ZoomAndCenterRectangle(xyzTL, xyzBR, view);
        }

        private static View3D NavigateToPerspectiveViewPoint(UIApplication app, CameraInformation v)
        {
            UIDocument uiDoc = app.ActiveUIDocument;
            Document doc = uiDoc.Document;

            // The orientation is computed before the perspective view is configured, because the
            // view's crop and orientation are set together in one transaction.
            ViewOrientation3D viewOrientation3D = GetPerspectiveOrientation(doc, v);
            View3D revitViewPoint = GetConfiguredPerspectiveView(doc, viewOrientation3D);

            uiDoc.ActiveView = revitViewPoint;
            return revitViewPoint;
        }

        private static ViewOrientation3D GetPerspectiveOrientation(Document doc, CameraInformation cameraInfo)
        {
            var direction = RevitUtils.GetRevitXYZ(cameraInfo.Direction);
            var upDirection = RevitUtils.GetRevitXYZ(cameraInfo.UpVector);
            var position = RevitUtils.GetRevitXYZ(cameraInfo.Position);

            return RevitUtils.ConvertBasePoint(doc, position, direction, upDirection, true);
        }

        /// <summary>
        /// Configures the dedicated perspective view from the helper and returns that same
        /// instance, changing the document through two committed transactions.
        /// </summary>
        private static View3D GetConfiguredPerspectiveView(Document doc, ViewOrientation3D orientation3D)
        {
            View3D revitViewPoint = RevitHelpers.GetJalsaBexPerspectiveView(doc);

            //far clip offset
            if (revitViewPoint.get_Parameter(BuiltInParameter.VIEWER_BOUND_OFFSET_FAR).HasValue)
            {
                using var transaction = doc.StartTransaction("Turn off far clip plane");
                revitViewPoint
                    .get_Parameter(BuiltInParameter.VIEWER_BOUND_OFFSET_FAR)
                    .Set(0);
                transaction.Commit();
            }


            // Crop box activation, its visibility and the orientation are applied together in one
            // transaction.
            using (var cropTransaction = doc.StartTransaction("Set cropbox to active and visible"))
            {
                revitViewPoint.CropBoxActive = true;
                revitViewPoint.CropBoxVisible = true;
                revitViewPoint.SetOrientation(orientation3D);
                cropTransaction.Commit();
            }

            return revitViewPoint;
        }

        /// <summary>
        /// When converting from a FieldOfView to Height and Width, default TopToBottom and RightToLeft is used, 
        /// because these are FOV's fixed values, its not possible to convert from Height and Width/Scale to FieldOfView exactly 
        /// </summary>
        private static CameraInformation ConvertPerspectiveToOrthogonal(Document doc, CameraInformation perspectiveCamera)
        {
            // Configures the perspective view temporarily to measure how wide and high it shows,
            // then rolls every change back. The measured width and height become ortho sizes in
            // meters, while position, direction and up vector are copied unchanged.
            var orientation3D = GetPerspectiveOrientation(doc, perspectiveCamera);
            double minX, minY;

            using (var transactionGroup = new TransactionGroup(doc))
            {
                transactionGroup.Start();
                // GetConfiguredPerspectiveView commits its own transactions, and those commits are
                // undone when the enclosing group is rolled back.
                var perspectiveUtils = new PerspectiveCameraUtils(GetConfiguredPerspectiveView(doc, orientation3D), orientation3D);
                perspectiveUtils.RetrieveWidthAndHeight(45);
                // Sizes are stored in meters because ZoomAndCenterViewRectangle converts ortho
                // sizes back to feet.
                minX = perspectiveUtils.Width.ToMeters();
                minY = perspectiveUtils.Height.ToMeters();
                transactionGroup.RollBack();
            }

            // ViewToWorldScale is set to 1, but both ortho sizes are present, so that fallback is
            // not used when framing.
            return new CameraInformation()
            {
                CameraViewType = CameraViewType.Orthographic,
                Direction = perspectiveCamera.Direction,
                FieldOfView = perspectiveCamera.FieldOfView,
                OrthoWidth = minX,
                OrthoHeight = minY,
                Position = perspectiveCamera.Position,
                UpVector = perspectiveCamera.UpVector,
                ViewToWorldScale = 1
            };
        }

        /// <summary>
        /// Plans and sections are reopened with their camera restored and sheets are simply opened;
        /// anything else, including a missing view or a 3D view, is rebuilt from the camera.
        /// </summary>
        private void NavigateTo2DView(UIApplication uiApp, IssueViewpoint viewpoint)
        {
            var uiDoc = uiApp.ActiveUIDocument;
            var viewToReactivate = GetViewFromViewpointViewUniqueId(uiDoc, viewpoint);

            if (viewToReactivate is ViewPlan or ViewSection)
            {
                Open2DAndRestoreCamera(uiDoc, viewToReactivate, viewpoint);
            }
            else if (viewToReactivate is ViewSheet viewSheet)
            {
                Open2DSheetView(uiDoc, viewSheet);
            }
            else
            {
                Open2DViewRepresentationIn3DView(uiApp, viewpoint);
            }
        }

        /// <summary>
        /// Returns null when no view id is stored; for viewpoints created from a sheet instance it
        /// returns the containing sheet instead of the view, and otherwise the element cast to
        /// View, or null if it is not a view.
        /// </summary>
        private static View GetViewFromViewpointViewUniqueId(UIDocument uiDoc, IssueViewpoint viewpoint)
        {
            if (viewpoint.ViewUniqueId is null)
            {
                return null;
            }

            return viewpoint.WasCreatedFromSheetInstance ?
                GetViewSheetFromChildViewUniqueId(uiDoc, viewpoint) :
                uiDoc.Document.GetElement(viewpoint.ViewUniqueId) as View;
        }

        private static ViewSheet GetViewSheetFromChildViewUniqueId(UIDocument uiDoc, IssueViewpoint viewpoint)
        {
            // A missing element, or one that is not a View, yields null before any sheets are
            // scanned.
            if (uiDoc.Document.GetElement(viewpoint.ViewUniqueId) is not View viewToReactivate)
            {
                return null;
            }
            // Collects every sheet in the document that is not a template, as candidates to host
            // the view.
            var viewSheets = new FilteredElementCollector(uiDoc.Document)
                .WhereElementIsNotElementType()
                .OfClass(typeof(ViewSheet))
                .ToElements()
                .OfType<ViewSheet>()
                .Where(s => !s.IsTemplate);

            ViewSheet viewSheetToReactivate = null;
            // The first sheet whose placed views include the view wins; when no sheet holds it the
            // result stays null.
            foreach (var sheet in viewSheets)
            {
                if (sheet.GetAllPlacedViews().Contains(viewToReactivate.Id))
                {
                    viewSheetToReactivate = sheet;
                    break;
                }
            }

            return viewSheetToReactivate;
        }

        private static void Open2DAndRestoreCamera(UIDocument uiDoc, View viewToReactivate, IssueViewpoint viewpoint)
        {
            // The view must be active and open before the camera is restored, because
            // RestoreCamera looks it up among the open UI views and reads the active view's
            // directions.
            uiDoc.ActiveView = viewToReactivate;
            RestoreCamera(viewpoint, uiDoc, viewToReactivate);
        }

        private static void RestoreCamera(IssueViewpoint viewpoint, UIDocument uiDoc, View viewToReactivate)
        {
            // Without both ortho sizes the view is only opened and its current framing is kept.
            if (!viewpoint.CameraInformation.OrthoHeight.HasValue ||
                !viewpoint.CameraInformation.OrthoWidth.HasValue)
            {
                return;
            }

            UIView uiView = uiDoc.GetOpenUIViews()
                .FirstOrDefault(uiv => uiv.ViewId.Equals(viewToReactivate.Id));

            if (uiView is null)
            {
                return;
            }

            // Direction and up vector use the same per-component defaults and normalizing as the
            // orthogonal 3D path.
            var direction =
                new XYZ(
                    viewpoint.CameraInformation.Direction.X.GetValueOrDefault(0),
                    viewpoint.CameraInformation.Direction.Y.GetValueOrDefault(1),
                    viewpoint.CameraInformation.Direction.Z.GetValueOrDefault(0))
                .Normalize();

            var upVector =
                new XYZ(
                    viewpoint.CameraInformation.UpVector.X.GetValueOrDefault(0),
                    viewpoint.CameraInformation.UpVector.Y.GetValueOrDefault(0),
                    viewpoint.CameraInformation.UpVector.Z.GetValueOrDefault(1))
                .Normalize();

            var origin = RevitUtils.GetRevitXYZ(viewpoint.CameraInformation.Position);

            var orientation3D = RevitUtils.ConvertBasePoint(uiDoc.Document, origin, direction, upVector, true);

            // Unlike the 3D framing, the rectangle is centered on the converted eye position
            // rather than on the view origin, with sizes converted to feet.
            var xyzTL = orientation3D.EyePosition
                .Add(uiDoc.ActiveView.UpDirection.Multiply(viewpoint.CameraInformation.OrthoHeight.GetValueOrDefault(1).ToFeet()))
                .Subtract(uiDoc.ActiveView.RightDirection.Multiply(viewpoint.CameraInformation.OrthoWidth.GetValueOrDefault(1).ToFeet()));
            var xyzBR = orientation3D.EyePosition
                .Subtract(uiDoc.ActiveView.UpDirection.Multiply(viewpoint.CameraInformation.OrthoHeight.GetValueOrDefault(1).ToFeet()))
                .Add(uiDoc.ActiveView.RightDirection.Multiply(viewpoint.CameraInformation.OrthoWidth.GetValueOrDefault(1).ToFeet()));

            ZoomAndCenterRectangle(xyzTL, xyzBR, uiView);
        }

        private void Open2DViewRepresentationIn3DView(UIApplication uiApp, IssueViewpoint viewpoint)
        {
            // The existing check returns before any view change when the camera direction is
            // missing or empty.
            if (viewpoint.CameraInformation?.Direction is null || viewpoint.CameraInformation.Direction.IsEmpty)
            {
                // We expect all saved viewpoints to have a camera information. If it's missing, the viewpoint was previously saved incorrectly and we don't have enough information to show it.
                return;
            }

            // Passing null for the elements means only sectioning on the viewpoint can force an
            // orthogonal camera on this path.
            var view3D = this.NavigateToViewPoint(uiApp, viewpoint, null);
            if (view3D is not null)
            {
                // Framing applies only to orthographic cameras, and nothing further happens when
                // navigation returned null.
                ZoomAndCenterViewRectangle(uiApp.ActiveUIDocument, view3D, viewpoint.CameraInformation);
            }

            // Clipping applies when the clip mode is SectionBox, or when a stored box has an X
            // size above 0.001; for example, mode None with an X size of 0.0005 disables the box
            // instead.
            var shouldClip = viewpoint.ViewState?.ClipMode == ViewpointClipMode.SectionBox || (viewpoint.ViewState?.SectionBox is not null && viewpoint.ViewState.SectionBox.Size.X.GetValueOrDefault() > 0.001);

            if (shouldClip && view3D is not null)
            {
                RevitHelpers.RestoreSectionBoxModel(uiApp.ActiveUIDocument.Document, view3D, viewpoint.ViewState.SectionBox);
            }
            else if(view3D is not null)
            {
                DisableSectionBox(uiApp.ActiveUIDocument.Document, view3D);
            }
        }

        /// <summary>
        /// Runs in its own committed transaction because switching the section box off changes the
        /// view.
        /// </summary>
        private static void DisableSectionBox(Document document, View3D view)
        {
            using var transaction = document.StartTransaction("Disable section box");
            view.IsSectionBoxActive = false;
            transaction.Commit();
        }

        private static void Open2DSheetView(UIDocument uiDoc, ViewSheet viewSheet)
        {
            uiDoc.ActiveView = viewSheet;
        }

        private static void ZoomAndCenterRectangle(XYZ xyzTl, XYZ xyzBr, UIView uiView)
        {
            // Window messages pending for Revit are processed before the zoom is requested, both
            // times on the same rectangle.
            System.Windows.Forms.Application.DoEvents();
            uiView.ZoomAndCenterRectangle(xyzTl, xyzBr);
            uiView.ZoomAndCenterRectangle(xyzTl, xyzBr);
        }
    }
}
