/*
 * Lists optional capabilities an add-in may support, covering view state and viewpoint restore,
 * clash spheres and clash items, issue creation and import, exports, IFC publishing, clipping and
 * model selection. No values are set explicitly, so each member's number is its position starting
 * at zero, and inserting a member in the middle shifts every later number.
 */
namespace PriraTix.JalsaBex.Addins.Common.Models;

// These features are only available in specific addins, check every addin for expected behaviors.
public enum AddinFeature
{
    ClashSpheres,
    SaveViewState,
    RestoreViewState,
    IsolateElements,
    PinpointOverlays,
    RestoreElementVisibility,
    RestoreSectioning,
    RestoreCameraLocation,
    Restore3DViewType,
    RestoreSavedSectionBox,
    UseSavedViewpointFolderNameAsIssueGroup,
    ExcludeSpheresFromModel,
    SavedViewpointExtraInformation,
    AddManualLocation,
    ClashesToIssues,
    ViewInModelDebugSettings,
    ExportAttributes,
    ExportViewpoints,
    ImportIssues,
    PublishIfcModels,
    ContextMenu,
    ScheduledPublish,
    RevitFromClashReport,
    AddUpdateIssueAddinFeature,
    ClippingPlanesAddinFeature,
    ClippingSectionBoxAddinFeature,
    ViewpointRestoreAddinFeature,
    IssueCreationFlowStartAddinFeature,
    ModelItemsSelectionByUniqueIdsAddinFeature,
    ActiveSpaceOperationsAddinFeature,
    ModelTranslationAddinFeature,
    ClashItemsSelectionByUniqueIdsAddinFeature
}
