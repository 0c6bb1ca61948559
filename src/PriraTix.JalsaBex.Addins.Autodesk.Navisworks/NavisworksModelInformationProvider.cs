/*
 * Builds and refreshes issue viewpoint view models from the active Navisworks document: its
 * camera, snapshot, hidden and selected elements, clip state and saved-viewpoint data. The async
 * entry point queues BuildViewpointFromActiveView on the operation queue, which passes the current
 * viewpoint to BuildViewpointFromView. That builder seeds a new view model and hands it to
 * UpdateViewpointFromView. UpdateViewpointFromView fills both the view model and the pending
 * update data returned by BeginEdit, with each part gated by a flag on the request. Saved
 * viewpoints also get their comments and a stable identifier, which is stored as a prefixed
 * comment when the viewpoint has no Guid of its own.
 */
using Comment = Autodesk.Navisworks.Api.Comment;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Plugins;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Frames;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Overlays;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.Utils;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using JalsaBex.Common.Guards;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using NavisworksApplication = Autodesk.Navisworks.Api.Application;
using Point3D = PriraTix.JalsaBex.Data.ExternalServiceObjects.Point3D;

#pragma warning disable AV1551 // Method overload should be added in the correct position

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks
{
    public class NavisworksModelInformationProvider : IModelInformationProvider
    {
        /// <summary>
        /// Marks comments that carry a persisted viewpoint identifier.
        /// GetOrGenerateSavedViewpointGuid parses the Guid text after this prefix, and
        /// GetSavedViewpointComments drops these comments so they never appear as user view
        /// comments.
        /// </summary>
        private const string VIEW_UNIQUE_ID_PERSISTED_COMMENT_PREFIX = "[jalsabex_viewpoint_guid]::";

        private readonly ICurrentProjectAndHubContextProvider projectAndHubContextProvider;
        private readonly OperationQueueManager operationQueueManager;
        private readonly IFrameOverlayRenderer frameOverlayRenderer;
        private readonly IUserPointPickerService userPickerService;
        private readonly IPermissionService permissionService;

        public NavisworksModelInformationProvider(
            ICurrentProjectAndHubContextProvider projectAndHubContextProvider, OperationQueueManager operationQueueManager,
            IFrameOverlayRenderer frameOverlayRenderer, IUserPointPickerService userPickerService, IPermissionService permissionService)
        {
            this.projectAndHubContextProvider = projectAndHubContextProvider;
            this.operationQueueManager = operationQueueManager;
            this.frameOverlayRenderer = frameOverlayRenderer;
            this.userPickerService = userPickerService;
            this.permissionService = permissionService;
        }

        private static Document? ActiveDocument => NavisworksApplication.ActiveDocument;

        /// <summary>
        /// True only when a document is open with at least one model, a project is selected, the
        /// user may edit issues, and no point pick is in progress.
        /// </summary>
        public bool CanCreateViewpoint
        {
            get
            {
                if (ActiveDocument == null)
                    return false;

                if (ActiveDocument.Models.Count == 0 || !projectAndHubContextProvider.HasSelectedProject)
                    return false;

                if (!permissionService.CanEditIssue()) return false;

                if (userPickerService.IsInProgress)
                    return false;

                return true;
            }
        }

        /// <summary>
        /// The &amp;&amp; short-circuits, so ActiveDocument is only dereferenced after
        /// CanCreateViewpoint has confirmed that a document exists.
        /// </summary>
        public bool CanCreateViewpointFromActiveView => CanCreateViewpoint && NavisworksApplication.ActiveDocument.CurrentViewpoint != null;

        public async Task<ViewpointViewModel> BuildViewpointFromActiveViewAsync(ModelViewInformationRequested infoRequested)
        {
            // Hands the synchronous builder and the request to the operation queue and awaits the
            // view model it produces.
            return await operationQueueManager.EnqueueOperationAsyncTask(BuildViewpointFromActiveView, infoRequested);
        }

        public ViewpointViewModel BuildViewpointFromActiveView(
            ModelViewInformationRequested infoRequested)
        {
            // No display name is passed, so ViewName ends up null for viewpoints built from the
            // active view.
            return BuildViewpointFromView(infoRequested, NavisworksApplication.ActiveDocument.CurrentViewpoint.Value!, null);
        }

        public ViewpointViewModel BuildViewpointFromView(ModelViewInformationRequested infoRequested, SavedViewpoint savedViewpoint, string? redLines)
        {
            // Builds from the saved viewpoint's underlying Viewpoint and uses its display name as
            // the view name.
            var currentViewpoint = BuildViewpointFromView(infoRequested, savedViewpoint.Viewpoint, savedViewpoint.DisplayName);
            currentViewpoint.BeginEdit();
            if (infoRequested.ViewCommentsRequested)
            {
                // The comments passed here already exclude the identifier comments.
                currentViewpoint.PendingUpdateData.SourceContextInformation = new SourceContextInformation
                {
                    ViewComments = GetSavedViewpointComments(savedViewpoint)
                };
            }
            // A missing parent, or a parent with a blank name, falls back to the unassigned
            // resource text.
            currentViewpoint.SavedViewpointParentFolderName = 
                string.IsNullOrWhiteSpace(savedViewpoint.Parent?.DisplayName)
                ? Resources.ViewToIssuesUnassigned
                : savedViewpoint.Parent.DisplayName;

            currentViewpoint.SavedViewpointRedLines = redLines;
            // This call may add a comment to the saved viewpoint when the viewpoint has neither a
            // Guid nor an identifier comment.
            currentViewpoint.PendingUpdateData.ViewUniqueId = GetOrGenerateSavedViewpointGuid(savedViewpoint);
            return currentViewpoint;
        }

        public ViewpointViewModel BuildViewpointFromView(ModelViewInformationRequested infoRequested, Viewpoint view, string? viewDisplayName)
        {
            string? modelName = NavisworksApplication.ActiveDocument?.Title;
            // Caps the title at 255 characters; a 300-character title keeps its first 255, and a
            // null title stays null through the ?. operator.
            modelName = modelName?.Substring(0, Math.Min(modelName.Length, 255));
            ViewpointViewModel currentViewpoint = new()
            {
                Viewpoint =
                {
                    ViewType = ViewType.Navisworks,
                    Source = JalsaBex.Common.SharedTypes.SourceType.Navisworks,
                    ModelName = modelName
                },
                ManualLocation = infoRequested.ManualLocation
            };
            return UpdateViewpointFromView(infoRequested, currentViewpoint, view, viewDisplayName);
        }

        public ViewpointViewModel UpdateViewpointFromActiveView(
            ModelViewInformationRequested infoToUpdate, ViewpointViewModel viewpointVm)
        {
            return UpdateViewpointFromView(infoToUpdate, viewpointVm, NavisworksApplication.ActiveDocument.CurrentViewpoint.Value);
        }

        private ViewpointViewModel UpdateViewpointFromView(
            ModelViewInformationRequested infoToUpdate, ViewpointViewModel viewpointVm, Viewpoint view, string? viewDisplayName = null)
        {
            // The argument guards run before the document check, so a null argument is reported
            // even when no document is open.
            ThrowIf.Argument.IsNull(() => infoToUpdate);
            ThrowIf.Argument.IsNull(() => viewpointVm);
            ThrowIf.Argument.IsNull(() => view);

            if (ActiveDocument == null)
                throw new InvalidOperationException("There is no active document. Cannot retrieve viewpoint information.");

            IProgress<ReportProgress> progress = infoToUpdate.Progress;

            viewpointVm.Source = JalsaBex.Common.SharedTypes.SourceType.Navisworks;
            viewpointVm.ViewName = viewDisplayName;
            viewpointVm.ModelName = ActiveDocument.Title;

            // Most values are written twice: once onto the view model, and once onto the pending
            // update data in web API shapes.
            ViewpointPendingUpdateData vmData = viewpointVm.BeginEdit();
            vmData.Source = JalsaBex.Common.SharedTypes.SourceType.Navisworks;
            vmData.ViewName = viewDisplayName;
            vmData.ModelName = ActiveDocument.Title;
            vmData.ManualLocation = viewpointVm.ManualLocation?.ToWebApiPoint3D();

            if (infoToUpdate.SnapshotRequested)
            {
                // The pinpoint and frame overlays are switched off for the capture so they are not
                // drawn into the snapshot, then switched back on.
                OverlayRenderManager.Instance.EnablePinpoint = false;
                frameOverlayRenderer.IsEnable = false;
                // The image is sized for an issue thumbnail and follows the view's aspect ratio.
                byte[] snapshot = NavisworksHelpers.GetViewpointImage(ViewpointHelper.GetIssueThumbnailSize(), view.AspectRatio);
                OverlayRenderManager.Instance.EnablePinpoint = true;
                frameOverlayRenderer.IsEnable = true;
                viewpointVm.NewSnapshot = snapshot;
                vmData.SnapshotBytes = viewpointVm.NewSnapshot;
            }

            if (infoToUpdate.CameraInformationRequested)
            {
                CameraInformation cameraInformation = NavisworksHelpers.GenerateCameraInformation(ActiveDocument, view);
                viewpointVm.Viewpoint.CameraInformation = cameraInformation;
                // Both camera shapes are derived from the same camera information.
                vmData.OrthogonalCamera = viewpointVm.Viewpoint.CameraInformation.ToWebApiOrthogonalCamera();
                vmData.PerspectiveCamera = viewpointVm.Viewpoint.CameraInformation.ToWebApiPerspectiveCamera();
            }

            if (infoToUpdate.ViewStateRequested)
            {
                // Progress is reported here and for selected elements, so the request's Progress
                // must be non-null when either of those flags is set.
                progress.Report(new ReportProgress { CurrentStep = Resources.Progress_CreateIssue_RetrievingHiddenElementsStep });

                //Models to hide Selective
                var viewpointModelsToHide = NavisworksHelpers.GetHiddenElementModels(ActiveDocument);
                // Keeps a compressed serialized copy on the view model alongside the web API lists
                // built below.
                viewpointVm.Viewpoint.CompressedHiddenElements =
                    ViewpointHelper.SerializeViewpointData(viewpointModelsToHide);
                // Hidden entries are split by IsEntiereModelIncluded. Partly hidden models
                // contribute individual elements here, while fully hidden models go to
                // HiddenModels below, so each entry lands in exactly one list.
                vmData.ViewState.HiddenElements = 
                    viewpointModelsToHide?.HiddenElements
                        ?.Where(x => x.IsEntiereModelIncluded == false)
                        .SelectMany(he => he.ToWebApiElementsList(viewpointVm.Source))
                        .ToList();

                //All Models to hide
                vmData.ViewState.HiddenModels =
                    viewpointModelsToHide?.HiddenElements
                        ?.Where(x => x.IsEntiereModelIncluded)
                        .SelectMany(he => he.ToWebApiModelElementList())
                        .ToList();

                // Replaces any existing view state, so earlier clip and section data on the view
                // model is discarded.
                viewpointVm.Viewpoint.ViewState = new IssueViewState
                {
                    SectionBox = NavisworksHelpers.ExportSectionBoxModel(ActiveDocument, view),
                    ClipPlanes = NavisworksHelpers.ExportClipPlanesModels(ActiveDocument, view)?.ToList()
                };

                // A section box takes priority over clip planes; when both are exported the mode
                // is SectionBox. Only null is tested, so an empty clip-plane list still yields
                // ClipBox.
                if (viewpointVm.Viewpoint.ViewState.SectionBox != null)
                    viewpointVm.Viewpoint.ViewState.ClipMode = ViewpointClipMode.SectionBox;
                else if (viewpointVm.Viewpoint.ViewState.ClipPlanes != null)
                    viewpointVm.Viewpoint.ViewState.ClipMode = ViewpointClipMode.ClipBox;
                else viewpointVm.Viewpoint.ViewState.ClipMode = ViewpointClipMode.None;
                // The nullable clip mode is unwrapped and cast to the web API enum, which requires
                // the two enums to line up.
                vmData.ViewState.ClipMode = viewpointVm.Viewpoint.ViewState.ClipMode.GetValueOrDefault().CastEnum<global::JalsaBex.Common.WebAPI.Models.Model.v2.Enums.ViewpointClipMode>();

                vmData.ViewState.SectionBox = viewpointVm.Viewpoint.ViewState.SectionBox.ToWebApiSectionBox();
                vmData.ViewState.ClippingPlanes = viewpointVm.Viewpoint.ViewState.ClipPlanes
                    ?.Select(cp => cp.ToWebApiClippingPlane())
                    .ToList();
            }

            if (infoToUpdate.SelectedElementsRequested)
            {
                progress.Report(new ReportProgress { CurrentStep = Resources.Progress_CreateIssue_RetrievingSelectedElementsStep });
                // The selection is taken from the document, not from the passed view.
                var viewpointSelectedElements = NavisworksHelpers.GetSelectedElementModels(ActiveDocument);
                viewpointVm.Viewpoint.CompressedSelectedElements = ViewpointHelper.SerializeViewpointData(viewpointSelectedElements);
                vmData.ViewState.SelectedElements =
                        viewpointSelectedElements?.SelectedElements
                            ?.SelectMany(se => se.ToWebApiElementsList(viewpointVm.Source))
                            .ToList();
            }
            return viewpointVm;
        }

        /// <summary>
        /// Resolution order: the native Guid when it is non-empty, then an existing identifier
        /// comment, and otherwise a new Guid that is persisted as a comment. If an identifier
        /// comment exists but fails to parse, the method returns null and adds no new comment.
        /// </summary>
        private static string? GetOrGenerateSavedViewpointGuid(SavedViewpoint savedViewpoint)
        {
            string? result = null;
            // Its annoying but there's no other way to attach user created guids. We create a hidden comment.
            if (savedViewpoint.Guid != Guid.Empty)
            {
                result = savedViewpoint.Guid.ToString();
            }
            else
            {
                // Only the first comment with the prefix is considered.
                Comment? guidComment = savedViewpoint.Comments.FirstOrDefault(c => c.Body.StartsWith(VIEW_UNIQUE_ID_PERSISTED_COMMENT_PREFIX));
                if (guidComment != null)
                {
                    if (Guid.TryParse(
                        guidComment.Body.Substring(VIEW_UNIQUE_ID_PERSISTED_COMMENT_PREFIX.Length), out var parsedGuid))
                    {
                        result = parsedGuid.ToString();
                    }
                }
                else
                {
                    // We need to persist the guid
                    result = Guid.NewGuid().ToString();
                    var newComment = new Comment(VIEW_UNIQUE_ID_PERSISTED_COMMENT_PREFIX + result, CommentStatus.Active);
                    // The comment is added through the active document's saved-viewpoint
                    // collection, and the ! assumes a document is open.
                    ActiveDocument!.SavedViewpoints.AddComment(savedViewpoint, newComment);
                }
            }
            return result;
        }

        private static List<ViewCommentInput>? GetSavedViewpointComments(SavedViewpoint savedViewpoint)
        {
            // Despite the nullable return type, this always yields a list, which is empty when
            // only identifier comments exist.
            return savedViewpoint.Comments
                .Where(c => !c.Body.StartsWith(VIEW_UNIQUE_ID_PERSISTED_COMMENT_PREFIX))
                .Select(x => x.ToApiNavisworksSavedViewComment())
                .ToList();
        }
    }
}
