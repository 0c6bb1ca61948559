using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.SheetsHandling;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.Utils;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Common.SharedTypes;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using JalsaBex.Common.WebAPI.Models.Model.v2.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using JalsaBex.Common.Guards;
using Unity;
using APIElement = JalsaBex.Common.WebAPI.Models.Model.v2.Element;
using APIViewpointClipMode = JalsaBex.Common.WebAPI.Models.Model.v2.Enums.ViewpointClipMode;
using ViewpointClipMode = PriraTix.JalsaBex.Data.ExternalServiceObjects.ViewpointClipMode;
using Point3D = PriraTix.JalsaBex.Data.ExternalServiceObjects.Point3D;
using SectionBox = JalsaBex.Common.WebAPI.Models.Model.v2.SectionBox;
using ViewType = Autodesk.Revit.DB.ViewType;
using ViewpointViewType = PriraTix.JalsaBex.Data.ExternalServiceObjects.ViewType;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit;

public class RevitModelInformationProvider : IModelInformationProvider
{
    private readonly ICurrentProjectAndHubContextProvider projectAndHubContextProvider;
    private readonly IPermissionService permissionService;
    private readonly ExternalEventHandler externalEventHandler;

    /// <summary>
    /// Provides access to the current Revit UI application instance.
    /// </summary>
    private static UIApplication UiApplication => IocContainer.Instance.Resolve<UIApplication>();

    /// <summary>
    /// Gets the active UI document in the current Revit application.
    /// </summary>
    private static UIDocument ActiveUiDocument => UiApplication?.ActiveUIDocument;

    /// <summary>
    /// Gets the currently active document in the Autodesk Revit environment.
    /// </summary>
    private static Document ActiveDocument => ActiveUiDocument?.Document;

    /// <summary>
    /// Gets the currently active view in the active document of the Revit application instance.
    /// </summary>
    private static View ActiveView => ActiveDocument?.ActiveView;

    /// <summary>
    /// Gets a value indicating whether the user can create a viewpoint based on the current state,
    /// including document availability and project selection.
    /// </summary>
    public bool CanCreateViewpoint =>
        projectAndHubContextProvider.HasSelectedProject &&
        ActiveDocument != null &&
        permissionService.CanEditIssue() &&
        ActiveView is not View3D { IsPerspective: true };

    /// <summary>
    /// Determines whether a viewpoint can be created from the active view.
    /// </summary>
    /// <returns>
    /// True if the conditions for creating the viewpoint are met, otherwise false.
    /// </returns>
    public bool CanCreateViewpointFromActiveView
    {
        get
        {
            if (!CanCreateViewpoint)
            {
                return false;
            }

            // This uses the active graphical view, not ActiveView, when deciding which view kinds
            // qualify.
            var activeView = ActiveUiDocument?.ActiveGraphicalView;

            // Return true if the active view qualifies as a valid 3D or 2D view without perspective
            return activeView switch
            {
                View3D { IsPerspective: false } => true,
                ViewSheet or ViewDrafting or ViewPlan or ViewSection => true,
                _ => false
            };
        }
    }

    /// <summary>
    /// Determines whether a viewpoint can be created from the active view for localization purposes.
    /// The viewpoint creation is subject to specific conditions, such as non-perspective 3D views,
    /// plan views, and the document not being a family document.
    /// </summary>
    /// <returns>
    /// A value indicating whether a viewpoint can be created from the active view for localization.
    /// </returns>
    public bool CanCreateViewpointFromActiveViewForLocalize
    {
        get
        {
            // CanCreateViewpoint already requires ActiveDocument, so ActiveUiDocument is non-null
            // when the family check runs.
            if (!CanCreateViewpoint || ActiveUiDocument.Document.IsFamilyDocument)
            {
                return false;
            }

            var activeView = ActiveUiDocument?.ActiveGraphicalView;

            // Return true if the active view qualifies as a valid 3D or 2D view without perspective
            return activeView switch
            {
                View3D { IsPerspective: false } => true,
                ViewPlan => true,
                _ => false
            };
        }
    }


    /// <summary>
    /// Initializes a new instance of the <see cref="RevitModelInformationProvider"/> class.
    /// </summary>
    /// <param name="projectAndHubContextProvider">The provider for current project and hub context information.</param>
    /// <param name="externalEventHandler">The handler for external events.</param>
    /// <param name="permissionService">The service for managing permissions.</param>
    internal RevitModelInformationProvider(ICurrentProjectAndHubContextProvider projectAndHubContextProvider, ExternalEventHandler externalEventHandler, IPermissionService permissionService)
    {
        this.projectAndHubContextProvider = projectAndHubContextProvider;
        this.externalEventHandler = externalEventHandler;
        this.permissionService = permissionService;
    }

    public async Task<ViewpointViewModel> BuildViewpointFromActiveViewAsync(ModelViewInformationRequested infoRequested)
    {
        // The build runs as an operation queued on the external event handler, not on the caller's
        // thread.
        return await externalEventHandler.EnqueueOperationAsync((_, arg) => BuildViewpointFromActiveView(arg), infoRequested);
    }

    public ViewpointViewModel BuildViewpointFromActiveView(ModelViewInformationRequested infoRequested)
    {
        return BuildViewpointFromView(infoRequested, ActiveView);
    }

    public ViewpointViewModel UpdateViewpointFromActiveView(ModelViewInformationRequested infoToUpdate, ViewpointViewModel viewpointVm)
    {
        return UpdateViewpointFromView(infoToUpdate, viewpointVm, ActiveView);
    }

    /// <summary>
    /// Builds a ViewpointViewModel based on the information requested from a given Revit View.
    /// </summary>
    /// <param name="infoRequested">The model view information requested that specifies what information should be included in the view point.</param>
    /// <param name="view">The Revit View to create a viewpoint from.</param>
    /// <returns>A ViewpointViewModel containing the requested information from the Revit View.</returns>
    /// <exception cref="ArgumentNullException">Thrown when any of the parameters is null.</exception>
    /// <exception cref="InvalidOperationException">Thrown when the current document cannot be retrieved or is invalid.</exception>
    public static ViewpointViewModel BuildViewpointFromView(
        ModelViewInformationRequested infoRequested,
        View view)
    {
        return UpdateViewpointFromView(infoRequested, new ViewpointViewModel(), view);
    }

    /// <summary>
    /// Updates a ViewpointViewModel based on the information requested from a given Revit View.
    /// </summary>
    /// <param name="infoRequested">The model view information requested that specifies what information should be included in the view point.</param>
    /// <param name="viewpointVmToUpdate">The ViewpointViewModel to be updated.</param>
    /// <param name="view">The Revit View to gather information from.</param>
    /// <returns>The updated ViewpointViewModel containing the requested information.</returns>
    /// <exception cref="ArgumentNullException">Thrown when any of the parameters is null.</exception>
    /// <exception cref="InvalidOperationException">Thrown when the current document cannot be retrieved or is invalid.</exception>
    private static ViewpointViewModel UpdateViewpointFromView(
        ModelViewInformationRequested infoRequested,
        ViewpointViewModel viewpointVmToUpdate,
        View? view)
    {
        ThrowIf.Argument.IsNull(() => view);
        ThrowIf.Argument.IsNull(() => infoRequested);
        ThrowIf.Argument.IsNull(() => viewpointVmToUpdate);

        if (Dispatcher.CurrentDispatcher.CheckAccess() is false)
        {
            return Dispatcher.CurrentDispatcher.Invoke(() => UpdateViewpointFromView(infoRequested, viewpointVmToUpdate, view));
        }

        // The view is passed in, but the model name is always taken from the active document, so
        // one is required.
        if (ActiveDocument == null)
        {
            throw new InvalidOperationException("There is no active document. Cannot retrieve viewpoint information.");
        }

        var viewpointToUpdate = viewpointVmToUpdate.Viewpoint;


        // The same source, name, model and location go both onto the view model and onto the edit
        // data from BeginEdit. Keep the two sets of assignments in step.
        viewpointVmToUpdate.Source = SourceType.ToriiRevit;
        viewpointVmToUpdate.ViewName = view.Name;
        viewpointVmToUpdate.ModelName = ActiveDocument.Title;
        viewpointVmToUpdate.ManualLocation = infoRequested.ManualLocation;

        var updatedData = viewpointVmToUpdate.BeginEdit();

        updatedData.Source = SourceType.ToriiRevit;
        updatedData.ViewName = view.Name;
        updatedData.ModelName = ActiveDocument.Title;
        updatedData.ManualLocation = infoRequested.ManualLocation?.ToWebApiPoint3D();

        UpdateSelectedElements(infoRequested, viewpointToUpdate, updatedData);
        // Order matters here. The camera step can set the section box for plan and section views,
        // and UpdateViewState sets it for 3D views. The clip mode is derived from whichever of
        // these ran, so that step must stay last.
        UpdateSnapshot(infoRequested, view, viewpointVmToUpdate, updatedData);
        UpdateCameraInformation(infoRequested, view, viewpointToUpdate, updatedData);
        updatedData.ViewState.HiddenElements = GetHiddenElementsIfRequested(view, infoRequested);
        UpdateViewState(infoRequested, view, viewpointToUpdate, updatedData);
        updatedData.ViewState.ClipMode = updatedData.ViewState.SectionBox == null
            ? APIViewpointClipMode.None
            : APIViewpointClipMode.SectionBox;

        return viewpointVmToUpdate;

    }

    /// <summary>
    /// Updates the information related to selected elements within the given Revit View
    /// and updates the view point and pending updated  data objects.
    /// </summary>
    /// <param name="infoRequested">The information object specifying whether selected elements data are requested.</param>
    /// <param name="viewpointToUpdate">The viewpoint object to be updated with selected elements information.</param>
    /// <param name="updatedData">The updated data object to store the selected elements information.</param>
    private static void UpdateSelectedElements(
        ModelViewInformationRequested infoRequested,
        IssueViewpoint viewpointToUpdate,
        ViewpointPendingUpdateData updatedData)
    {
        updatedData.ViewState.SelectedElements = GetSelectedElementsIfRequested(infoRequested);
        if (infoRequested.SelectedElementsRequested)
        {
            var modelForSelectedElements = RevitHelpers.ExportSelectedElementsModel(ActiveUiDocument);
            // CompressedSelectedElements is only written when selection is requested. Otherwise it
            // keeps whatever the existing viewpoint held.
            viewpointToUpdate.CompressedSelectedElements =
                ViewpointHelper.SerializeViewpointData(modelForSelectedElements);
            updatedData.ViewState.SelectedElements =
                modelForSelectedElements?.SelectedElements?.SelectMany(si => si.ToWebApiElementsList(updatedData.Source)).ToList();
        }
    }

    private static void UpdateSnapshot(
        ModelViewInformationRequested infoRequested,
        View view,
        ViewpointViewModel viewpointVmToUpdate,
        ViewpointPendingUpdateData updatedData)
    {
        if (infoRequested.SnapshotRequested is false)
        {
            return;
        }

        // The export range follows the visible-portion flag. The thumbnail width is truncated to
        // an int.
        updatedData.SnapshotBytes = RevitHelpers.GetViewImage(
            ActiveUiDocument,
            view,
            infoRequested.SnapshotIncludesOnlyVisiblePortionOfView
                ? ExportRange.VisibleRegionOfCurrentView
                : ExportRange.CurrentView,
            (int)ViewpointHelper.GetIssueThumbnailSize().Width);
        // The view model and the edit data get the same snapshot array.
        viewpointVmToUpdate.NewSnapshot = updatedData.SnapshotBytes;
    }

    internal static void UpdateCameraInformation(
        ModelViewInformationRequested infoRequested,
        View view,
        IssueViewpoint viewpointToUpdate,
        ViewpointPendingUpdateData updatedData)
    {
        if (infoRequested.CameraInformationRequested is false)
        {
            return;
        }

        // The section box is built before the camera step because AdjustCameraForPlanView only
        // runs when ViewState.SectionBox is already set.
        if (view is ViewPlan or ViewSection)
        {
            var sectionBoxInfo = RevitHelpers.ExportSectionBoxFrom2DView(ActiveUiDocument, view);
            viewpointToUpdate.ViewState = new IssueViewState { SectionBox = sectionBoxInfo };
            viewpointToUpdate.ViewState.ClipMode = viewpointToUpdate.ViewState.SectionBox == null
                ? ViewpointClipMode.None
                : ViewpointClipMode.Box;
            updatedData.ViewState.SectionBox = sectionBoxInfo.ToWebApiSectionBox();
        }

        if (view is ViewSheet viewsheet)
        {
            FillCameraInformationSheets(viewsheet, viewpointToUpdate, updatedData);
        }
        else if (view is View3D or ViewPlan or ViewSection)
        {
            FillCameraInformation3DOrPlan(view, viewpointToUpdate, updatedData);
        }
        else
        {
            // Views that are not sheets, 3D views, plans or sections, such as drafting views, get
            // an empty camera. ViewType and ViewUniqueId are left as they were.
            viewpointToUpdate.CameraInformation = new CameraInformation();
        }
    }

    private static void FillCameraInformation3DOrPlan(
        View view,
        IssueViewpoint viewpointToUpdate,
        ViewpointPendingUpdateData updatedData)
    {

        viewpointToUpdate.CameraInformation = RevitHelpers.GetCameraInformation(ActiveUiDocument, view);
        // Plans and sections are also tagged D3 here, because their camera comes from the same
        // helper as 3D views.
        viewpointToUpdate.ViewType = ViewpointViewType.D3;
        viewpointToUpdate.ViewUniqueId = view.UniqueId;
        // This cast relies on the two ViewType enums sharing their underlying values.
        updatedData.ViewType = (global::JalsaBex.Common.WebAPI.Models.Model.v2.Enums.ViewType)viewpointToUpdate.ViewType;
        updatedData.ViewUniqueId = view.UniqueId;

        if (view is ViewPlan viewPlan)
        {
            // Plans with no section box keep the camera from GetCameraInformation unchanged.
            if (viewpointToUpdate.ViewState?.SectionBox != null)
            {
                AdjustCameraForPlanView(viewPlan, viewpointToUpdate);
            }
        }

        updatedData.OrthogonalCamera = viewpointToUpdate.CameraInformation.ToWebApiOrthogonalCamera();
        updatedData.PerspectiveCamera = viewpointToUpdate.CameraInformation.ToWebApiPerspectiveCamera();
    }

    private static void AdjustCameraForPlanView(
        ViewPlan viewPlan,
        IssueViewpoint viewpointToUpdate)
    {

        // Places the camera above the section box (below it for ceiling plans),
        // at an isometric distance from the center of the section box


        var isoValue = // Isometric look value
            viewpointToUpdate.ViewState.SectionBox.Size.Z / 2 + //Isometric distance
            (viewpointToUpdate.CameraInformation.OrthoHeight / Math.Tan(25 * Math.PI / 180));

        // For ceiling plans, the Z of the direction is negated and the camera is placed below the
        // centre instead. X and Y of both position and direction stay as they are. Each direction
        // component must have a value, since .Value is read.
        if (viewPlan.ViewType == ViewType.CeilingPlan)
        {
            // Up to DownView
            viewpointToUpdate.CameraInformation.Direction = new Point3D(
                viewpointToUpdate.CameraInformation.Direction.X.Value,
                viewpointToUpdate.CameraInformation.Direction.Y.Value,
                viewpointToUpdate.CameraInformation.Direction.Z.Value * -1);
            viewpointToUpdate.CameraInformation.Position.Z =
                viewpointToUpdate.ViewState.SectionBox.Center.Z - isoValue;
        }
        else
        {
            viewpointToUpdate.CameraInformation.Position.Z =
                viewpointToUpdate.ViewState.SectionBox.Center.Z + isoValue;
        }
    }

    private static void UpdateViewState(ModelViewInformationRequested infoRequested, View view,
        IssueViewpoint viewpointToUpdate, ViewpointPendingUpdateData updatedData)
    {
        if (infoRequested.ViewStateRequested is false)
        {
            return;
        }

        // Drafting views never get hidden elements. In that case the stored compressed hidden
        // elements are left unchanged.
        if (view.ViewType is not ViewType.DraftingView)
        {
            var hiddenElementsInfo = RevitHelpers.GetHiddenElementsInfo(ActiveDocument, view);
            viewpointToUpdate.CompressedHiddenElements = ViewpointHelper.SerializeViewpointData(hiddenElementsInfo);
        }

        // For 3D views, the whole ViewState is replaced. ExportSectionBoxModel is called once
        // through GetSectionBoxIfRequested and once more here.
        if (view is View3D viewpoint3D)
        {
            updatedData.ViewState.SectionBox = GetSectionBoxIfRequested(view, infoRequested);

            var sectionBoxInfo = RevitHelpers.ExportSectionBoxModel(ActiveDocument, viewpoint3D);
            viewpointToUpdate.ViewState = new IssueViewState
            {
                SectionBox = sectionBoxInfo,
            };

            viewpointToUpdate.ViewState.ClipMode = viewpointToUpdate.ViewState.SectionBox == null
                ? ViewpointClipMode.None
                : ViewpointClipMode.Box;
        }
    }

    private static void FillCameraInformationSheets(
        ViewSheet viewsheet,
        IssueViewpoint viewpointToUpdate,
        ViewpointPendingUpdateData updatedData)
    {
        viewpointToUpdate.ViewType = ViewpointViewType.D2;
        viewpointToUpdate.RevitSheetUniqueId = viewsheet.UniqueId;
        updatedData.ViewType = (global::JalsaBex.Common.WebAPI.Models.Model.v2.Enums.ViewType)viewpointToUpdate.ViewType;
        updatedData.RevitSheetUniqueId = viewsheet.UniqueId;


        // first the closest viewport to the center of the sheet is chosen
        var sheetCoordinateConverter = new SheetCoordinateConverter(ActiveUiDocument, viewsheet);
        var viewportClosest = sheetCoordinateConverter.GetViewPortClosestToSheetCenter();

        // A sheet with no viewport gets an empty camera. Its D2 type and sheet id set above
        // remain.
        if (viewportClosest == null)
        {
            viewpointToUpdate.CameraInformation = new CameraInformation();
            return;
        }

        var view = (View)ActiveUiDocument.Document.GetElement(viewportClosest.ViewId);

        // Only plan or section viewports give a camera. Any other placed view leaves the camera
        // empty.
        if (view is not (ViewPlan or ViewSection))
        {
            viewpointToUpdate.CameraInformation = new CameraInformation();
            return;
        }

        // The using declaration holds the temporarily opened view until the method returns. All
        // the camera and section box reads below happen while it is held.
        using var _ = ViewUtils.OpenViewTemporarily(ActiveUiDocument, view);

        // The sheet camera is read separately and only its ortho extents are used below.
        var cameraOnSheet = RevitHelpers.GetCameraInformation(ActiveUiDocument, viewsheet);

        // We need all this setups for 2D View
        viewpointToUpdate.CameraInformation = RevitHelpers.GetCameraInformation(ActiveUiDocument, view);
        var sectionBoxInfo = RevitHelpers.ExportSectionBoxFrom2DView(ActiveUiDocument, view);
        viewpointToUpdate.ViewState =
            new IssueViewState { SectionBox = sectionBoxInfo };
        viewpointToUpdate.ViewState.ClipMode = viewpointToUpdate.ViewState.SectionBox == null
            ? ViewpointClipMode.None
            : ViewpointClipMode.Box;

        updatedData.ViewState.SectionBox = sectionBoxInfo.ToWebApiSectionBox();
        updatedData.ViewUniqueId = view.UniqueId;
        updatedData.WasCreatedFromSheetInstance = true;
        viewpointToUpdate.WasCreatedFromSheetInstance = true;
        viewpointToUpdate.ViewUniqueId = view.UniqueId;



        // Sheet extents are scaled to model size by the view scale. For example, an OrthoWidth of
        // 2 on a view at scale 100 becomes 200.
        viewpointToUpdate.CameraInformation.OrthoWidth = cameraOnSheet.OrthoWidth * view.Scale;
        viewpointToUpdate.CameraInformation.OrthoHeight = cameraOnSheet.OrthoHeight * view.Scale;

        //Setting Target of view in sheet:
        //We need center of Crop Box
        var topBottomPointOfCutPlane = (view.Outline.Max + view.Outline.Min) * view.Scale / 2;
        var targetOfViewInSheet = new XYZ(topBottomPointOfCutPlane.U, topBottomPointOfCutPlane.V, 0);
        // The point is built in crop box coordinates with Z set to 0, then mapped into model
        // coordinates by the crop box transform.
        targetOfViewInSheet = view.CropBox.Transform.OfPoint(targetOfViewInSheet);
        var cutPlaneOrientation = RevitUtils.ConvertBasePoint(ActiveUiDocument.Document, targetOfViewInSheet, view.ViewDirection, view.UpDirection, false);
        var targetPoint = cutPlaneOrientation.EyePosition.ToExternalPoint3D();

        //Setting the orientation of vector from the center to the viewport center
        var invertRottationTransform = new Transform(Transform.Identity)
        {
            BasisX = cutPlaneOrientation.UpDirection.CrossProduct(cutPlaneOrientation.ForwardDirection),
            BasisY = cutPlaneOrientation.UpDirection,
            BasisZ = cutPlaneOrientation.ForwardDirection
        };

        var vectorFromSheetCenterToViewportCenter = sheetCoordinateConverter.GetVectorFromCameraToViewportCenter(viewportClosest);

        // apply the rotation
        var rotateVectorForView = invertRottationTransform.OfPoint(vectorFromSheetCenterToViewportCenter);

        var positionOffsetVector = rotateVectorForView.ToExternalPoint3D();
        // apply the rotation of the view plan, note: 2D views need not be in 0,0,0
        viewpointToUpdate.CameraInformation.Position = new Point3D(
            targetPoint.X + positionOffsetVector.X,
            targetPoint.Y + positionOffsetVector.Y,
            targetPoint.Z + positionOffsetVector.Z);

        // The web API cameras are derived from CameraInformation, so these lines must stay after
        // Position and the ortho sizes are set.
        updatedData.OrthogonalCamera = viewpointToUpdate.CameraInformation.ToWebApiOrthogonalCamera();
        updatedData.PerspectiveCamera = viewpointToUpdate.CameraInformation.ToWebApiPerspectiveCamera();
    }

    private static List<APIElement>? GetSelectedElementsIfRequested(ModelViewInformationRequested infoRequested)
    {
        // Returns null when not requested, or when the export yields no model or no selection.
        List<APIElement>? selectedElements = null;
        if (infoRequested.SelectedElementsRequested is false)
        {
            return selectedElements;
        }

        var model = RevitHelpers.ExportSelectedElementsModel(ActiveUiDocument);
        selectedElements = model?.SelectedElements?.SelectMany(elems => elems.ToWebApiElementsList(SourceType.ToriiRevit)).ToList();
        return selectedElements;
    }

    private static List<APIElement>? GetHiddenElementsIfRequested(View view, ModelViewInformationRequested infoRequested)
    {
        List<APIElement>? hiddenElements = null;
        // This uses the same conditions as UpdateViewState, namely view state requested and not a
        // drafting view, so both hidden element outputs agree.
        if (infoRequested is { ViewStateRequested: true, } && view.ViewType is not ViewType.DraftingView)
        {
            var hiddenElementsInfo = RevitHelpers.GetHiddenElementsInfo(ActiveDocument, view);
            hiddenElements = hiddenElementsInfo?.HiddenElements?.SelectMany(he => he.ToWebApiElementsList(SourceType.ToriiRevit)).ToList();
        }

        return hiddenElements;
    }

    private static SectionBox? GetSectionBoxIfRequested(View view, ModelViewInformationRequested infoRequested)
    {
        var viewpoint3D = view as View3D;
        SectionBox? sectionBox = null;
        // Returns null for any view that is not a View3D, or when view state is not requested.
        if (infoRequested is { ViewStateRequested: true } && viewpoint3D != null)
        {
            sectionBox = RevitHelpers.ExportSectionBoxModel(ActiveDocument, viewpoint3D).ToWebApiSectionBox();
        }

        return sectionBox;
    }
}
