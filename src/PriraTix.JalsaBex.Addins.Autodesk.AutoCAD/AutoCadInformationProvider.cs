/*
 * Builds or refreshes issue viewpoints from the active AutoCAD drawing. Creation is gated on a
 * selected project, an open document and issue-edit permission. Every builder routes through
 * UpdateViewpointFromView, which writes both the viewpoint model and its PendingUpdateData mirror,
 * then lets the request flags choose the optional parts: snapshot, camera, view state with hidden
 * elements and clipping, and selection. The async entry point runs the same synchronous builder
 * through the shared operation queue.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using PriraTix.JalsaBex.Addins.Autodesk.AutoCAD.Helpers;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.Utils;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Common.SharedTypes;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using JalsaBex.Common.WebAPI.Models.Model.v2;

namespace PriraTix.JalsaBex.Addins.Autodesk.AutoCAD
{
	using global::Autodesk.AutoCAD.ApplicationServices.Core;
	using global::Autodesk.AutoCAD.DatabaseServices;
	using global::Autodesk.AutoCAD.GraphicsSystem;

	public class AutoCadInformationProvider : IModelInformationProvider
	{
		private readonly ICurrentProjectAndHubContextProvider projectAndHubContextProvider;
		private readonly OperationQueueManager operationQueueManager;
		private readonly IPermissionService permissionService;

		public AutoCadInformationProvider(ICurrentProjectAndHubContextProvider projectAndHubContextProvider, OperationQueueManager operationQueueManager, IPermissionService permissionService)
		{
			this.projectAndHubContextProvider = projectAndHubContextProvider;
			this.operationQueueManager = operationQueueManager;
			this.permissionService = permissionService;
		}

		public bool CanCreateViewpoint
		{
			get
			{
				var activeDocument = DocumentHelper.GetActiveDocument();
				// Without a selected project or an open drawing there is nothing to attach a
				// viewpoint to, so the permission check is skipped.
				if (!projectAndHubContextProvider.HasSelectedProject || activeDocument == null)
				{
					return false;
				}

				return permissionService.CanEditIssue();
			}
		}

		public bool CanCreateViewpointFromActiveView => CanCreateViewpoint;

		public async Task<ViewpointViewModel> BuildViewpointFromActiveViewAsync(ModelViewInformationRequested infoRequested)
		{
			// Hands the synchronous builder and its request to the operation queue and awaits the
			// viewpoint it produces.
			return await operationQueueManager.EnqueueOperationAsyncTask(BuildViewpointFromActiveView, infoRequested);
		}

		public ViewpointViewModel BuildViewpointFromActiveView(ModelViewInformationRequested infoRequested)
		{
			// Expects an active document; the current view record is disposed once the viewpoint
			// has been built from it.
			using (var view = DocumentHelper.GetActiveDocument().Editor.GetCurrentView())
			{
				return BuildViewpointFromView(infoRequested, view);
			}
		}

		public static ViewpointViewModel BuildViewpointFromView(ModelViewInformationRequested infoRequested, ViewTableRecord view)
		{
			return UpdateViewpointFromView(infoRequested, new ViewpointViewModel(), view);
		}

		public ViewpointViewModel UpdateViewpointFromActiveView(ModelViewInformationRequested infoToUpdate, ViewpointViewModel viewpointVm)
		{
			var activeDocument = DocumentHelper.GetActiveDocument();
			return UpdateViewpointFromView(infoToUpdate, viewpointVm, activeDocument.Editor.GetCurrentView());
		}

		private static ViewpointViewModel UpdateViewpointFromView(ModelViewInformationRequested infoToUpdate, ViewpointViewModel viewpointVm, ViewTableRecord view)
		{
			viewpointVm.Source = SourceType.AutoCAD;
			viewpointVm.ViewName = view.Name;
			viewpointVm.ModelName = GetModelName();
			viewpointVm.Viewpoint.ViewType = GetCurrentViewType();
			// BeginEdit comes before any PendingUpdateData write, so the pending values below
			// belong to the edit it opens.
			viewpointVm.BeginEdit();
			viewpointVm.PendingUpdateData.Source = SourceType.AutoCAD;
			viewpointVm.PendingUpdateData.ViewName = view.Name;
			viewpointVm.PendingUpdateData.ModelName = GetModelName();
			// CastEnum converts the local ViewType into the web API enum of the same meaning.
			viewpointVm.PendingUpdateData.ViewType = GetCurrentViewType().CastEnum<global::JalsaBex.Common.WebAPI.Models.Model.v2.Enums.ViewType>();
			// Each flag is checked on its own, so a request may ask for any combination; parts not
			// requested keep whatever the viewpoint already held.
			if (infoToUpdate.SnapshotRequested)
			{
				PopulateViewpointSnapshot(viewpointVm);
			}

			if (infoToUpdate.CameraInformationRequested)
			{
				PopulateViewpointCameraInformation(viewpointVm);
			}

			if (infoToUpdate.ViewStateRequested)
			{
				PopulateViewpointViewState(viewpointVm);
			}

			if (infoToUpdate.SelectedElementsRequested)
			{
				PopulateSelectedElements(viewpointVm);
			}
			return viewpointVm;
		}

		private static void PopulateViewpointViewState(ViewpointViewModel viewpointVm)
		{
			var hiddenElementsInfo = ModelObjectsHelper.GetAllHiddenElements();

			// When no hidden-element info is returned, the existing hidden-element data is left
			// unchanged.
			if (hiddenElementsInfo != null)
			{
				viewpointVm.Viewpoint.CompressedHiddenElements = ViewpointHelper.SerializeViewpointData(hiddenElementsInfo);
				viewpointVm.PendingUpdateData.ViewState.HiddenElements = hiddenElementsInfo.HiddenElements.SelectMany(he => he.ToWebApiElementsList(viewpointVm.Source)).ToList();

			}

			var clipPlanes = SectioningHelper.ExportClippingPlanes()?.ToList();
			// Pending clip mode is reset to None first, so a refresh with no active clipping
			// clears an earlier mode while Viewpoint.ViewState stays as it was.
			viewpointVm.PendingUpdateData.ViewState.ClipMode = global::JalsaBex.Common.WebAPI.Models.Model.v2.Enums.ViewpointClipMode.None;

			// Clip planes win over a section box: with two active planes the mode becomes clip
			// planes and the section box is never queried.
			if (clipPlanes != null && clipPlanes.Count > 0)
			{
				viewpointVm.Viewpoint.ViewState = new IssueViewState
				{
					ClipMode = ViewpointClipMode.ClipPlanes,
					ClipPlanes = clipPlanes.ToList()
				};
				viewpointVm.PendingUpdateData.ViewState.ClipMode = global::JalsaBex.Common.WebAPI.Models.Model.v2.Enums.ViewpointClipMode.ClippingPlanes;
				viewpointVm.PendingUpdateData.ViewState.ClippingPlanes = clipPlanes.Select(cp => cp.ToWebApiClippingPlane()).ToList();
			}
			else
			{
				var sectionBox = SectioningHelper.ExportSectionBox();

				if (sectionBox != null)
				{
					viewpointVm.Viewpoint.ViewState = new IssueViewState
					{
						ClipMode = ViewpointClipMode.SectionBox,
						SectionBox = sectionBox
					};
					viewpointVm.PendingUpdateData.ViewState.ClipMode = global::JalsaBex.Common.WebAPI.Models.Model.v2.Enums.ViewpointClipMode.SectionBox;
					viewpointVm.PendingUpdateData.ViewState.SectionBox = sectionBox.ToWebApiSectionBox();
				}
			}
		}

		private static void PopulateViewpointCameraInformation(ViewpointViewModel viewpointVm)
		{
			if (viewpointVm.Viewpoint != null)
			{
				// The same camera information feeds both the orthogonal and perspective pending
				// cameras; each conversion decides what it takes from it.
				viewpointVm.Viewpoint.CameraInformation = CameraInformationHelper.GetCameraInformation();
				viewpointVm.PendingUpdateData.OrthogonalCamera = viewpointVm.Viewpoint.CameraInformation.ToWebApiOrthogonalCamera();
				viewpointVm.PendingUpdateData.PerspectiveCamera = viewpointVm.Viewpoint.CameraInformation.ToWebApiPerspectiveCamera();
			}
		}

		private static void PopulateViewpointSnapshot(ViewpointViewModel viewpointVm)
		{
			viewpointVm.NewSnapshot = SnapshotHelper.GetViewImage(DocumentHelper.GetActiveDocument());
			// The pending data reuses the snapshot just captured instead of rendering the view a
			// second time.
			viewpointVm.PendingUpdateData.SnapshotBytes = viewpointVm.NewSnapshot;
		}

		private static void PopulateSelectedElements(ViewpointViewModel viewpointVm)
		{
			var selectedElementsInfo = ModelObjectsHelper.GetSelectedElements();
			viewpointVm.Viewpoint.CompressedSelectedElements = ViewpointHelper.SerializeViewpointData(selectedElementsInfo);
			// If no selection info is returned, the pending selected-element list becomes null via
			// the null-conditional.
			viewpointVm.PendingUpdateData.ViewState.SelectedElements = selectedElementsInfo?.SelectedElements.SelectMany(si => si.ToWebApiElementsList(viewpointVm.Source)).ToList();

		}

		private static PriraTix.JalsaBex.Data.ExternalServiceObjects.ViewType GetCurrentViewType()
		{
			// CVPORT holds the number of the current viewport; a 3D graphics view found for it
			// marks the view as 3D, and none means 2D.
			short index = (short)Application.GetSystemVariable("CVPORT");
			using (View view = DocumentHelper.GetActiveDocument().GraphicsManager.GetCurrent3dAcGsView(index))
			{
				return view != null
					? PriraTix.JalsaBex.Data.ExternalServiceObjects.ViewType.D3
					: PriraTix.JalsaBex.Data.ExternalServiceObjects.ViewType.D2;
			}
		}

		private static string GetModelName()
		{
			var drawingName = Path.GetFileName(DocumentHelper.GetActiveDocument().Name);
			// Caps the drawing file name at 255 characters, so a 300-character name keeps its
			// first 255; a null name stays null.
			return drawingName?.Substring(0, Math.Min(drawingName.Length, 255));
		}
	}
}
