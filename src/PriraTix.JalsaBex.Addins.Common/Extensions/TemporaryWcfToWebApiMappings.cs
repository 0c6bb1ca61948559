/*
 * Converts viewpoint, camera, element, filter, user and issue objects between the legacy service
 * object model and the Web API v2 models, in both directions. The ToWebApi methods build API
 * inputs from add-in objects. The ToWcf methods rebuild legacy objects from API summaries.
 * Conversions are layered: a viewpoint conversion calls camera and view-state conversions, which
 * call section box, clipping plane and point conversions. Many methods return null for a null
 * input, but the camera conversions to the legacy type return an empty CameraInformation instead,
 * and the summary-level ToWcfCamera relies on that to fall back from the orthogonal to the
 * perspective camera.
 */
using System.Collections.Generic;
using System.Linq;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.WcfCompatibility;
using PriraTix.JalsaBex.Common.SharedTypes;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using PriraTix.ComponentModel.Annotations.Extensions;
using JalsaBex.Common.BIMModeling;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using ExternalServiceObjects = PriraTix.JalsaBex.Data.ExternalServiceObjects;
using Model = JalsaBex.Common.WebAPI.Models.Model;
using Point3D = JalsaBex.Common.WebAPI.Models.Model.v2.Point3D;
using SectionBox = JalsaBex.Common.WebAPI.Models.Model.v2.SectionBox;
using Element = JalsaBex.Common.WebAPI.Models.Model.v2.Element;
using ProjectIssueStatus = JalsaBex.Common.WebAPI.Models.Model.v2.ProjectIssueStatus;
using ProjectUser = PriraTix.JalsaBex.Data.ExternalServiceObjects.ProjectUser;
using User = PriraTix.JalsaBex.Data.ExternalServiceObjects.User;
using ViewType = PriraTix.JalsaBex.Data.ExternalServiceObjects.ViewType;
using ViewpointClipMode = PriraTix.JalsaBex.Data.ExternalServiceObjects.ViewpointClipMode;
using CameraViewType = PriraTix.JalsaBex.Data.ExternalServiceObjects.CameraViewType;

namespace PriraTix.JalsaBex.Addins.Common.Extensions;

/// <summary>
///     Temporary extensions used by Add-Ins to map the WCF API objects to WebApi.
///     These should not exists once the migration is complete. In particular, all
///     WCF objects will be removed and the backend models should be used instead in the API clients.
/// </summary>
public static class TemporaryWcfToWebApiMappings
{
    #region Model

    /// <summary>
    /// Builds the API input for creating a viewpoint, attaching the optional comment as given. Both
    /// camera properties are filled from the same CameraInformation, and its CameraViewType decides
    /// which one ends up non-null, so at most one camera is sent. A null viewpoint yields null.
    /// </summary>
    public static ViewpointInput ToWebApiViewpointInput(this IssueViewpoint viewpoint, IssueCommentInput? viewpointComment = null)
    {
        return viewpoint is not null
                   ? new ViewpointInput
                     {
                         ViewName = viewpoint.ViewName,
                         ModelName = viewpoint.ModelName,
                         ViewType = viewpoint.ViewType.CastEnum<Model.v2.Enums.ViewType>(),
                         OrthogonalCamera = viewpoint.CameraInformation is { } ? viewpoint.CameraInformation.ToWebApiOrthogonalCamera() : null,
                         PerspectiveCamera = viewpoint.CameraInformation is { } ? viewpoint.CameraInformation.ToWebApiPerspectiveCamera() : null,
                         Comment = viewpointComment,
                         ViewpointViewState = viewpoint.ViewState.ToWebApiViewState(),
                         Source = viewpoint.Source
                     }
                   : null;
    }

    /// <summary>
    /// Converts the legacy view state, or returns null when there is none. A missing ClipMode
    /// becomes the enum's default value before the cast, so the result always has a clip mode. A
    /// null plane list stays null rather than becoming empty. The section box goes through
    /// ToWebApiSectionBox, which also passes null through.
    /// </summary>
    public static ViewpointViewStateDetail? ToWebApiViewState(this IssueViewState? issueViewState)
    {
        return issueViewState is not null
                   ? new ViewpointViewStateDetail
                     {
                         ClipMode = issueViewState.ClipMode.GetValueOrDefault().CastEnum<Model.v2.Enums.ViewpointClipMode>(),
                         ClippingPlanes = issueViewState.ClipPlanes?.Select(cp => cp.ToWebApiClippingPlane()).ToList(),
                         SectionBox = issueViewState.SectionBox.ToWebApiSectionBox()
                     }
                   : null;
    }

    /// <summary>
    /// Returns an orthogonal camera only when the legacy camera is non-null and marked
    /// Orthographic; any other view type gives null. Height and width come from the ortho-specific
    /// fields, which the perspective conversion ignores.
    /// </summary>
    public static OrthogonalCamera? ToWebApiOrthogonalCamera(this CameraInformation? cameraInfo)
    {
        return cameraInfo is { CameraViewType: CameraViewType.Orthographic }
                   ? new OrthogonalCamera
                     {
                         ViewToWorldScale = cameraInfo.ViewToWorldScale,
                         CameraDirection = cameraInfo.Direction.ToWebApiPoint3D(),
                         CameraPosition = cameraInfo.Position.ToWebApiPoint3D(),
                         CameraUpVector = cameraInfo.UpVector.ToWebApiPoint3D(),
                         Height = cameraInfo.OrthoHeight,
                         Width = cameraInfo.OrthoWidth
                     }
                   : null;
    }

    /// <summary>
    /// The perspective counterpart of ToWebApiOrthogonalCamera: it returns a camera only for the
    /// Perspective view type. It reads FOV, the raw value that ToWcfCamera stores alongside the
    /// degree-converted FieldOfView, so a round trip keeps the original number. A missing FOV
    /// becomes 0.
    /// </summary>
    public static PerspectiveCamera? ToWebApiPerspectiveCamera(this CameraInformation? cameraInfo)
    {
        return cameraInfo is { CameraViewType: CameraViewType.Perspective }
                   ? new PerspectiveCamera
                     {
                         FieldOfView = cameraInfo.FOV.GetValueOrDefault(),
                         CameraDirection = cameraInfo.Direction.ToWebApiPoint3D(),
                         CameraPosition = cameraInfo.Position.ToWebApiPoint3D(),
                         CameraUpVector = cameraInfo.UpVector.ToWebApiPoint3D()
                     }
                   : null;
    }

    /// <summary>
    /// Copies the three coordinates into a new API point. The input is dereferenced directly, so
    /// callers holding a possibly null point use ?. before calling this.
    /// </summary>
    public static Point3D ToWebApiPoint3D(this ExternalServiceObjects.Point3D point) => new(point.X, point.Y, point.Z);

    /// <summary>
    /// Maps each element id of one document to an API element, tagging every element with the
    /// description text of the given source and the document's guid and filename (null when the
    /// document id is null).
    /// </summary>
    public static List<Element> ToWebApiElementsList(this IDocumentItemsCollection modelItems, SourceType source) =>
        modelItems.ElementsId.Select(id =>
                                     {
                                         // Ids in a recognised format are converted to IFC form;
                                         // unrecognised ids get no IFC guid.
                                         string? ifcGuid = GuidConverter.AutoDetectFormat(id) != ElementIdFormat.Unknown ? GuidConverter.Convert(id, ElementIdFormat.Ifc) : null;
                                         // When an IFC guid was found, the authoring-tool id is
                                         // the Revit element id extracted from the same id, or
                                         // null if none can be extracted. Otherwise the raw id is
                                         // kept as the authoring-tool id. For example, an id of
                                         // unknown format passes through unchanged with IfcGuid
                                         // null.
                                         string? elementId = ifcGuid != null ? GuidConverter.ExtractRevitElementId(id)?.ToString() : id;

                                         return new Element
                                                {
                                                    OriginatingSystem = source.GetDescriptionAttribute(),
                                                    IfcGuid = ifcGuid,
                                                    AuthoringToolId = elementId,
                                                    DocumentGuid = modelItems.DocumentId?.Guid,
                                                    Filename = modelItems.DocumentId?.Filename
                                                };
                                     }).ToList();

    /// <summary>
    /// Yields one ModelElement per element id, but the id itself is not used. Every entry carries
    /// the same document filename and guid, so the list length equals the id count. DocumentId is
    /// dereferenced without a null check.
    /// </summary>
    public static List<ModelElement> ToWebApiModelElementList(this IDocumentItemsCollection modelItems)
    {
        return modelItems.ElementsId.Select(id =>
                                            {
                                                return new ModelElement
                                                       {
                                                           ModelName = modelItems.DocumentId.Filename,
                                                           ModelGuid = modelItems.DocumentId.Guid
                                                       };
                                            }).ToList();
    }

    /// <summary>
    /// Builds an API element from a legacy identifier's unique id, or returns null when the
    /// identifier is null or the IFC conversion yields null.
    /// </summary>
    public static Element? ToApiElement(this ElementIdentifier? elementIdentifier)
    {
        Element? element = null;

        // The pattern match both tests the conversion result for null and binds it, so the element
        // is created only with a usable IFC guid.
        if (elementIdentifier is not null &&
            GuidConverter.Convert(elementIdentifier.UniqueId, ElementIdFormat.Ifc) is { } ifcGuid)
        {
            // A Revit element id is looked up independently. When one is found, the origin is set
            // to Revit's description text and the authoring-tool id to that number. Otherwise both
            // stay null and only the IFC guid identifies the element.
            int? revitId = GuidConverter.ExtractRevitElementId(elementIdentifier.UniqueId);

            element = new Element
                      {
                          IfcGuid = ifcGuid,
                          OriginatingSystem = revitId is not null ? SourceType.Revit.GetDescriptionAttribute() : null,
                          AuthoringToolId = revitId?.ToString()
                      };
        }

        return element;
    }

    /// <summary>
    /// Converts a legacy section box, returning null for a null box even though the declared return
    /// type is not nullable. Each of center, rotation and size is converted only when present, so
    /// any of them can be null in the result.
    /// </summary>
    public static SectionBox ToWebApiSectionBox(this ExternalServiceObjects.SectionBox wcfSectionBox)
    {
        return wcfSectionBox is not null
                   ? new SectionBox
                     {
                         Center = wcfSectionBox.Center?.ToWebApiPoint3D(),
                         Rotation = wcfSectionBox.Rotation?.ToWebApiPoint3D(),
                         Size = wcfSectionBox.Size?.ToWebApiPoint3D()
                     }
                   : null;
    }

    /// <summary>
    /// Converts direction and location without null checks, so both points must be present on the
    /// legacy plane. The legacy plane's other fields are not carried over.
    /// </summary>
    public static ClippingPlane ToWebApiClippingPlane(this ClipPlane clipPlane) => new()
                                                                                   {
                                                                                       Direction = clipPlane.Direction.ToWebApiPoint3D(),
                                                                                       Location = clipPlane.Location.ToWebApiPoint3D()
                                                                                   };

    /// <summary>
    /// Converts an API project user into the legacy type, copying the nested user's name, email and
    /// id field by field into a new User. The API's DefaultFilterTemplateId maps to
    /// DefaultIssueFilterTemplateId, and projectUser.User must not be null.
    /// </summary>
    public static ProjectUser ToIProjectUser(this Model.v2.ProjectUser projectUser) => new()
                                                                                       {
                                                                                           User = new User
                                                                                                  {
                                                                                                      FirstName = projectUser.User.FirstName,
                                                                                                      LastName = projectUser.User.LastName,
                                                                                                      Email = projectUser.User.Email,
                                                                                                      Id = projectUser.User.Id
                                                                                                  },
                                                                                           Role = projectUser.Role,
                                                                                           DefaultIssueFilterTemplateId = projectUser.DefaultFilterTemplateId
                                                                                       };

    #endregion

    #region Filters

    /// <summary>
    /// Produces a sort expression made of a direction sign followed by the field. For example,
    /// ascending on a normal field gives "+" plus the enum member name, and descending on custom
    /// attribute 12 gives "-custom:12".
    /// </summary>
    public static string ToWebApiSortExpression(this IssueSortInfos issueSortInfos)
    {
        string sign = issueSortInfos.SortDirection == SortByDirection.Ascending ? "+" : "-";
        // Custom attributes are addressed by id with a "custom:" prefix because the enum member
        // alone cannot say which attribute is meant. All other fields use the enum name as is.
        string field = issueSortInfos.SortField == SortByField.CustomAttribute ?
                           $"custom:{issueSortInfos.CustomAttributeId}" :
                           issueSortInfos.SortField.ToString();

        return sign + field;
    }

    /// <summary>
    /// Flattens a legacy issue filter into the API summary. Each id collection is copied into a new
    /// list, or left null when absent, so null and empty stay distinct. Some fields change names,
    /// such as TeamIds to ConfidentialityIds and LabelIds to DisciplineIds. Date ranges split into
    /// start and end, and a missing range leaves both null. Visibility is sent as its underlying
    /// integer.
    /// </summary>
    public static IssueFilterSummary ToWebApiIssueFilterSummary(this IssueFilter filter)
    {
        return new IssueFilterSummary
               {
                   Term = filter.Term,
                   Description = filter.Description,
                   AssignedToUserIds = filter.AssignedToUserId?.ToList(),
                   AuthorUserIds = filter.AuthorUserId?.ToList(),
                   ConfidentialityIds = filter.TeamIds?.ToList(),
                   CreationDateStart = filter.CreationDate?.Start,
                   CreationDateEnd = filter.CreationDate?.End,
                   DisciplineIds = filter.LabelIds?.ToList(),
                   DueDateStart = filter.DueDate?.Start,
                   DueDateEnd = filter.DueDate?.End,
                   Visibility = (int)filter.Visibility,
                   IsUnlinked = filter.IsUnlinked,
                   IssueGroups = filter.Group?.ToList(),
                   PriorityIds = filter.PriorityIds?.ToList(),
                   ProjectPhaseIds = filter.ProjectPhaseIds?.ToList(),
                   ProjectZoneIds = filter.ProjectZoneIds?.ToList(),
                   StatusIds = filter.StatusIds?.ToList(),
                   TypeIds = filter.TypeIds?.ToList(),
                   CustomAttributes = filter.ProjectAttributes?.Select(pa => pa.ToWebApiQueryParamFilter()).ToList()
               };
    }

    /// <summary>
    /// Encodes one custom attribute filter as "id=value" for use as a query parameter. Text
    /// attributes use their text value. Every other type joins the predefined value ids with
    /// commas, so attribute 5 with values 3 and 7 gives "5=3,7", and an empty selection gives "5=".
    /// </summary>
    public static string ToWebApiQueryParamFilter(this ProjectAttributeFilter projectAttributeFilter)
    {
        // Only the Text type reads TextValue; any other attribute type reads PredefinedValue,
        // which must then be non-null.
        string value = projectAttributeFilter.Type == PriraTix.JalsaBex.Common.SharedTypes.Projects.ProjectAttributeType.Text
                           ? projectAttributeFilter.ProjectAttributeValueFilter.TextValue
                           : string.Join(",", projectAttributeFilter.ProjectAttributeValueFilter.PredefinedValue.Select(id => id.ToString()));


        return $"{projectAttributeFilter.Id}={value}";
    }

    #endregion

    #region Viewpoints

    /// <summary>
    /// Converts an API point back to the legacy point, returning null for null. Callers such as
    /// ToWcfSectionBox can therefore pass possibly missing points without checks.
    /// </summary>
    public static ExternalServiceObjects.Point3D? ToWcfPoint3D(this Point3D point) => point is not null
                                                                                          ? new ExternalServiceObjects.Point3D
                                                                                            {
                                                                                                X = point.X,
                                                                                                Y = point.Y,
                                                                                                Z = point.Z
                                                                                            }
                                                                                          : null;

    /// <summary>
    /// Every converted plane is marked Enabled, since only its direction and location come from the
    /// API. A missing point becomes null through ToWcfPoint3D.
    /// </summary>
    public static ClipPlane ToWcfClipPlane(this ClippingPlane clipPlane) => new()
                                                                            {
                                                                                Enabled = true,
                                                                                Direction = clipPlane.Direction.ToWcfPoint3D(),
                                                                                Location = clipPlane.Location.ToWcfPoint3D()
                                                                            };

    /// <summary>
    /// Converts each of the three points, each of which may come back null. The box itself is
    /// dereferenced, so ToWcfIssueViewState calls this with ?. on the summary's section box.
    /// </summary>
    public static ExternalServiceObjects.SectionBox ToWcfSectionBox(this SectionBox sectionBox) => new()
                                                                                                   {
                                                                                                       Center = sectionBox.Center.ToWcfPoint3D(),
                                                                                                       Rotation = sectionBox.Rotation.ToWcfPoint3D(),
                                                                                                       Size = sectionBox.Size.ToWcfPoint3D()
                                                                                                   };

    /// <summary>
    /// Rebuilds the legacy view state from an API summary, returning null when there is none. The
    /// clip mode is cast directly, and a missing plane list or section box stays null.
    /// </summary>
    public static IssueViewState? ToWcfIssueViewState(this ViewpointViewStateSummary? viewState)
    {
        return viewState is not null
                   ? new IssueViewState
                     {
                         ClipMode = viewState.ClipMode.CastEnum<ViewpointClipMode>(),
                         ClipPlanes = viewState.ClippingPlanes?.Select(cp => cp.ToWcfClipPlane()).ToList(),
                         SectionBox = viewState.SectionBox?.ToWcfSectionBox()
                     }
                   : null;
    }

    /// <summary>
    /// Picks one camera for the legacy viewpoint, since the legacy type holds a single
    /// CameraInformation, while the summary carries two optional cameras.
    /// </summary>
    public static CameraInformation ToWcfCamera(this ViewpointSummary viewpoint)
    {
        // The orthogonal camera is tried first. When it is null, its conversion returns an empty
        // CameraInformation with no position, which triggers the fallback below.
        CameraInformation cameraInformation = viewpoint.OrthogonalCamera.ToWcfCamera();

        // The WCF object doesn't provide a null camera, so the whole object is passed, but some
        // required information is missing. The following made sure those missing information are still
        // retrieved and fulfilled, ensuring backward compatibility.
        if (cameraInformation.Position?.IsEmpty ?? true)
        {
            // This replaces the result even if the perspective camera is also null, giving an
            // empty CameraInformation in that case. An orthogonal camera whose position is empty
            // is likewise discarded in favour of the perspective one.
            cameraInformation = viewpoint.PerspectiveCamera.ToWcfCamera();
        }

        return cameraInformation;
    }

    /// <summary>
    /// Converts an API orthogonal camera into legacy camera information marked Orthographic. A null
    /// camera yields a blank CameraInformation rather than null, so callers never get null from
    /// this method.
    /// </summary>
    public static CameraInformation ToWcfCamera(this OrthogonalCamera? camera)
    {
        return camera is not null
                   ? new CameraInformation
                     {
                         Direction = camera.CameraDirection.ToWcfPoint3D(),
                         Position = camera.CameraPosition.ToWcfPoint3D(),
                         OrthoHeight = camera.Height,
                         OrthoWidth = camera.Width,
                         UpVector = camera.CameraUpVector.ToWcfPoint3D(),
                         CameraViewType = CameraViewType.Orthographic,
                         ViewToWorldScale = camera.ViewToWorldScale
                     }
                   : new CameraInformation();
    }

    /// <summary>
    /// Converts an API perspective camera into legacy information marked Perspective. FieldOfView
    /// holds the value after ToDegrees, while FOV keeps the API value unchanged.
    /// ToWebApiPerspectiveCamera reads FOV back. A null camera yields a blank CameraInformation.
    /// </summary>
    public static CameraInformation ToWcfCamera(this PerspectiveCamera? camera)
    {
        return camera is not null
                   ? new CameraInformation
                     {
                         Direction = camera.CameraDirection.ToWcfPoint3D(),
                         Position = camera.CameraPosition.ToWcfPoint3D(),
                         FieldOfView = camera.FieldOfView.ToDegrees(),
                         FOV = camera.FieldOfView,
                         UpVector = camera.CameraUpVector.ToWcfPoint3D(),
                         CameraViewType = CameraViewType.Perspective
                     }
                   : new CameraInformation();
    }

    /// <summary>
    /// A legacy point counts as valid only when it exists and all three coordinates are set. One
    /// missing coordinate, such as a null Z, makes the whole point invalid.
    /// </summary>
    public static bool IsValid(this ExternalServiceObjects.Point3D? point) => point is not null &&
                                                                              point.X is not null &&
                                                                              point.Y is not null &&
                                                                              point.Z is not null;

    /// <summary>
    /// Rebuilds a legacy viewpoint and its pinpoint from an API summary, returning null for a null
    /// summary. The parent issue is needed only to decide whether this viewpoint is the issue's
    /// default.
    /// </summary>
    public static IssueViewpointWithPinpoint? ToWcfIssueViewpoint(this ViewpointSummary viewpoint, IssueSummary parentIssue)
    {
        if (viewpoint is null)
        {
            return null;
        }

        // The pinpoint is passed through and its position is also copied into ManualLocation. When
        // the summary has no view state, the hidden- and selected-element flags default to false
        // and the view state becomes null. The camera comes from the summary-level ToWcfCamera
        // fallback.
        IssueViewpointWithPinpoint viewpointWithPinpoint = new()
                                                           {
                                                               Pinpoint = viewpoint.Pinpoint,
                                                               Viewpoint = new IssueViewpoint
                                                                           {
                                                                               Id = viewpoint.Id,
                                                                               IssueId = viewpoint.IssueId,
                                                                               Source = viewpoint.Source,
                                                                               ViewUniqueId = viewpoint.ViewUniqueId,
                                                                               ViewType = viewpoint.ViewType.CastEnum<ViewType>(),
                                                                               SnapshotUrl = viewpoint.Image?.Url,
                                                                               ThumbnailUrl = viewpoint.Image?.ThumbnailUrl,
                                                                               CameraInformation = viewpoint.ToWcfCamera(),
                                                                               ViewState = viewpoint.ViewStateSummary.ToWcfIssueViewState(),
                                                                               IsDefault = parentIssue.DefaultViewpointId == viewpoint.Id,
                                                                               ModelName = viewpoint.ModelName,
                                                                               ViewName = viewpoint.ViewName,
                                                                               WasCreatedFromSheetInstance = viewpoint.WasCreatedFromSheetInstance,
                                                                               HasHiddenElements = viewpoint.ViewStateSummary?.HasHiddenElements ?? false,
                                                                               HasSelectedElements = viewpoint.ViewStateSummary?.HasSelectedElements ?? false,
                                                                               ManualLocation = viewpoint.Pinpoint?.Position.ToWcfPoint3D()
                                                                           }
                                                           };

        return viewpointWithPinpoint;
    }
    /// <summary>
    /// Builds the legacy issue from an API summary, converting each viewpoint with this issue as
    /// parent. A status is marked accessible when any entry in the given status list has its id.
    /// That list is searched once per issue. When Status is null, the ?. call is skipped along with
    /// its argument, so the search never runs. Viewpoints and CustomAttributes are enumerated
    /// without null checks.
    /// </summary>
    public static IssueWcfCompatibility ToIssueWcfCompatibility(this IssueSummary issueSummary, IEnumerable<ProjectIssueStatus> accessibleStatuses)
    {
        return new IssueWcfCompatibility
               {
                   Id = issueSummary.Id,
                   Number = issueSummary.Number,
                   Title = issueSummary.Title,
                   Description = issueSummary.Description,
                   Viewpoints = issueSummary.Viewpoints.Select(vp => vp.ToWcfIssueViewpoint(issueSummary)).ToList(),
                   Group = issueSummary.Group,
                   Priority = issueSummary.Priority?.ToExternalPriority(),
                   PriorityId = issueSummary.Priority?.Id,
                   ProjectId = issueSummary.ProjectId,
                   ProjectPhaseId = issueSummary.ProjectPhase?.Id,
                   ProjectZoneId = issueSummary.ProjectZone?.Id,
                   Status = issueSummary.Status?.ToExternalStatus(accessibleStatuses.Any(s => s.Id == issueSummary.Status.Id)),
                   StatusId = issueSummary.Status?.Id,
                   TypeId = issueSummary.Type?.Id,
                   Type = issueSummary.Type?.ToExternalType(),
                   IssueProjectAttributes = issueSummary.CustomAttributes.Select(a => a.ToExternalIssueProjectAttribute()).ToList(),
                   AssignedToUser = issueSummary.AssignedTo?.ToExternalUser(),
                   IsRestricted = issueSummary.IsRestricted
               };
    }

    /// <summary>
    /// Builds a clash located at the pinpoint and keyed by the parent viewpoint's id, which
    /// supplies the numeric id, the viewpoint reference and, as text, the unique id. The parent
    /// viewpoint must already have an id, since .Value is read.
    /// </summary>
    public static Clash ToWcfClash(this ViewpointPinpoint pinpoint, IssueViewpoint parentViewpoint) => new()
                                                                                                       {
                                                                                                           Position = pinpoint.Position.ToWcfPoint3D(),
                                                                                                           Id = parentViewpoint.Id.Value,
                                                                                                           UniqueId = parentViewpoint.Id.ToString(),
                                                                                                           IssueViewpointId = parentViewpoint.Id.Value
                                                                                                       };

    /// <summary>
    /// Returns a pinpoint only when the viewpoint's manual location passes IsValid, so a location
    /// with any unset coordinate yields no pinpoint. The null-forgiving operator relies on that
    /// check having succeeded.
    /// </summary>
    public static ViewpointPinpoint? ToViewpointPinpoint(this IssueViewpoint wcfViewpoint)
    {
        ExternalServiceObjects.Point3D? manualLocation = wcfViewpoint.ManualLocation;

        return manualLocation.IsValid()
                   ? new ViewpointPinpoint
                     {
                         Position = manualLocation.ToWebApiPoint3D()!
                     }
                   : null;
    }

    /// <summary>
    /// Wraps a legacy viewpoint with a pinpoint derived from its manual location, copying selected
    /// fields into a new IssueViewpoint. Camera and view state objects are shared by reference, not
    /// copied. Fields not listed, such as ModelName and ManualLocation, keep their defaults on the
    /// copy, so the location survives only as the pinpoint.
    /// </summary>
    public static IssueViewpointWithPinpoint ToIssueViewpointWithPinpoint(this IssueViewpoint viewpoint) => new()
                                                                                                             {
                                                                                                                 Pinpoint = viewpoint.ToViewpointPinpoint(),
                                                                                                                 Viewpoint = new IssueViewpoint
                                                                                                                             {
                                                                                                                                 Id = viewpoint.Id,
                                                                                                                                 IssueId = viewpoint.IssueId,
                                                                                                                                 Source = viewpoint.Source,
                                                                                                                                 ViewUniqueId = viewpoint.ViewUniqueId,
                                                                                                                                 ViewType = viewpoint.ViewType,
                                                                                                                                 SnapshotUrl = viewpoint.SnapshotUrl,
                                                                                                                                 ThumbnailUrl = viewpoint.ThumbnailUrl,
                                                                                                                                 CameraInformation = viewpoint.CameraInformation,
                                                                                                                                 ViewState = viewpoint.ViewState,
                                                                                                                                 IsDefault = viewpoint.IsDefault,
                                                                                                                                 ViewName = viewpoint.ViewName,
                                                                                                                                 WasCreatedFromSheetInstance = viewpoint.WasCreatedFromSheetInstance
                                                                                                                             }
                                                                                                             };
    #endregion
}
