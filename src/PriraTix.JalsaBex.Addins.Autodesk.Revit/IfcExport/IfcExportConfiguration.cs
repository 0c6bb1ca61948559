/*
 * Holds IFC export choices as a JSON-serializable object and writes them into Revit's
 * IFCExportOptions. The version, space boundaries and filter view are set as typed properties. The
 * other settings go through AddOption as strings: booleans by ToString, the level of detail in
 * invariant culture, the phase as its raw id number. The phase is serialized as a private long
 * under the name ActivePhaseId, while the public ElementId property wraps it and is ignored by
 * JSON.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.IFC;
using Newtonsoft.Json;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.IfcExport;

/// <summary>
/// The IFC export settings a user picks for a model, stored as JSON with a scheduled publish, and passed to the exporter as
/// <see cref="IFCExportOptions"/>.
/// </summary>
public class IfcExportConfiguration
{
    public IFCVersion IFCVersion { get; set; } = IFCVersion.IFC2x3CV2;

    public IFCFileFormat IFCFileType { get; set; } = IFCFileFormat.Ifc;

    /// <summary>
    /// Passed unchanged as the space boundary level.
    /// </summary>
    public int SpaceBoundaries { get; set; }

    /// <summary>The phase to export; an invalid id exports the view's phase.</summary>
    [JsonIgnore]
    public ElementId ActivePhaseId
    {
        // A new ElementId is built on each read; an unset phase reads back as the invalid id.
        get => new(ActivePhase);
        // Null is stored as the invalid id, so UpdateOptions then falls back to the view's phase.
        set => ActivePhase = (value ?? ElementId.InvalidElementId).Value;
    }

    /// <summary>
    /// Uses the public property's name as the JSON key, so stored configurations read into this
    /// field.
    /// </summary>
    [JsonProperty(nameof(ActivePhaseId))]
    private long ActivePhase { get; set; } = ElementId.InvalidElementId.Value;

    /// <summary>The view whose geometry is exported, when <see cref="UseActiveViewGeometry"/> is on; -1 otherwise.</summary>
    public int ActiveViewId { get; set; } = -1;

    /// <summary>
    /// Written with the invariant culture, so 0.5 goes out as "0.5" whatever the user's locale.
    /// </summary>
    public double TessellationLevelOfDetail { get; set; } = 0.5;

    public bool ExportSchedulesAsPsets { get; set; }

    /// <summary>
    /// Nullable; null is sent as false.
    /// </summary>
    public bool? ExportSpecificSchedules { get; set; } = false;

    public bool ExportUserDefinedPsets { get; set; }

    public string ExportUserDefinedPsetsFileName { get; set; } = string.Empty;

    public bool ExportUserDefinedParameterMapping { get; set; }

    public string ExportUserDefinedParameterMappingFileName { get; set; } = string.Empty;

    public bool Export2DElements { get; set; }

    public bool VisibleElementsOfCurrentView { get; set; }

    public bool ExportRoomsInView { get; set; }

    public bool ExportInternalRevitPropertySets { get; set; }

    public bool ExportIFCCommonPropertySets { get; set; } = true;

    public bool UseActiveViewGeometry { get; set; }

    public bool IncludeSiteElevation { get; set; }

    public bool StoreIFCGUID { get; set; }

    public bool ExportLinkedFiles { get; set; }

    public static IfcExportConfiguration CreateDefaultConfiguration() => new();

    /// <summary>
    /// Writes the configuration into the exporter's options. Only the elements visible in <paramref name="filterViewId"/> are exported
    /// when <see cref="VisibleElementsOfCurrentView"/> is on; the phase falls back to the view's phase.
    /// </summary>
    public void UpdateOptions(IFCExportOptions options, ElementId filterViewId, Document document)
    {
        options.FileVersion = IFCVersion;
        options.SpaceBoundaryLevel = SpaceBoundaries;
        // With the filter off, the invalid id is set instead of the view.
        options.FilterViewId = VisibleElementsOfCurrentView ? filterViewId : ElementId.InvalidElementId;

        var phaseId = ActivePhaseId;
        // The phase fallback looks up filterViewId even when the visible-elements filter is off.
        // If that element is not a View, or lacks a phase parameter, the phase stays invalid.
        // Example: no phase chosen and a view in phase 42 send "42".
        if (phaseId == ElementId.InvalidElementId && document.GetElement(filterViewId) is View view)
        {
            phaseId = view.get_Parameter(BuiltInParameter.VIEW_PHASE)?.AsElementId() ?? ElementId.InvalidElementId;
        }

        options.AddOption("IFCFileType", IFCFileType.ToString());
        // When no phase is found, the invalid id's raw value is sent.
        options.AddOption("ActivePhase", phaseId.Value.ToString());
        options.AddOption("ActiveViewId", ActiveViewId.ToString());
        options.AddOption("TessellationLevelOfDetail", TessellationLevelOfDetail.ToString(System.Globalization.CultureInfo.InvariantCulture));
        options.AddOption("ExportSchedulesAsPsets", ExportSchedulesAsPsets.ToString());
        // A null choice is sent as "False".
        options.AddOption("ExportSpecificSchedules", (ExportSpecificSchedules ?? false).ToString());
        options.AddOption("ExportUserDefinedPsets", ExportUserDefinedPsets.ToString());
        // File names go out as stored, empty by default.
        options.AddOption("ExportUserDefinedPsetsFileName", ExportUserDefinedPsetsFileName);
        options.AddOption("ExportUserDefinedParameterMapping", ExportUserDefinedParameterMapping.ToString());
        options.AddOption("ExportUserDefinedParameterMappingFileName", ExportUserDefinedParameterMappingFileName);
        options.AddOption("Export2DElements", Export2DElements.ToString());
        options.AddOption("VisibleElementsOfCurrentView", VisibleElementsOfCurrentView.ToString());
        options.AddOption("ExportRoomsInView", ExportRoomsInView.ToString());
        options.AddOption("ExportInternalRevitPropertySets", ExportInternalRevitPropertySets.ToString());
        options.AddOption("ExportIFCCommonPropertySets", ExportIFCCommonPropertySets.ToString());
        options.AddOption("UseActiveViewGeometry", UseActiveViewGeometry.ToString());
        options.AddOption("IncludeSiteElevation", IncludeSiteElevation.ToString());
    }
}
