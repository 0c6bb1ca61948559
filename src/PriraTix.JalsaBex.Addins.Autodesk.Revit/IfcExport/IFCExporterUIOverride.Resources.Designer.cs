namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.IfcExport;

[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
public class IFCExporterUIOverride_Resources
{

    private static global::System.Resources.ResourceManager resourceMan;

    private static global::System.Globalization.CultureInfo resourceCulture;

    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    internal IFCExporterUIOverride_Resources()
    {
    }

    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    public static global::System.Resources.ResourceManager ResourceManager
    {
        get
        {
            if ((resourceMan is null))
            {
                global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("PriraTix.JalsaBex.Addins.Autodesk.Revit.IfcExport.IFCExporterUIOverride_Resources", typeof(IFCExporterUIOverride_Resources).Assembly);
                resourceMan = temp;
            }
            return resourceMan;
        }
    }

    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    public static global::System.Globalization.CultureInfo Culture
    {
        get
        {
            return resourceCulture;
        }
        set
        {
            resourceCulture = value;
        }
    }

    public static string ActivePhase
    {
        get
        {
            return ResourceManager.GetString("ActivePhase", resourceCulture);
        }
    }

    public static string AdditionalContent
    {
        get
        {
            return ResourceManager.GetString("AdditionalContent", resourceCulture);
        }
    }

    public static string Address
    {
        get
        {
            return ResourceManager.GetString("Address", resourceCulture);
        }
    }

    public static string AddressInformation
    {
        get
        {
            return ResourceManager.GetString("AddressInformation", resourceCulture);
        }
    }

    public static string AddressLine1
    {
        get
        {
            return ResourceManager.GetString("AddressLine1", resourceCulture);
        }
    }

    public static string AddressLine2
    {
        get
        {
            return ResourceManager.GetString("AddressLine2", resourceCulture);
        }
    }

    public static string Advanced
    {
        get
        {
            return ResourceManager.GetString("Advanced", resourceCulture);
        }
    }

    public static string AltUIVer
    {
        get
        {
            return ResourceManager.GetString("AltUIVer", resourceCulture);
        }
    }

    public static string ApplicationName
    {
        get
        {
            return ResourceManager.GetString("ApplicationName", resourceCulture);
        }
    }

    public static string Assignments
    {
        get
        {
            return ResourceManager.GetString("Assignments", resourceCulture);
        }
    }

    public static string Authorization
    {
        get
        {
            return ResourceManager.GetString("Authorization", resourceCulture);
        }
    }

    public static string AuthorsEMail
    {
        get
        {
            return ResourceManager.GetString("AuthorsEMail", resourceCulture);
        }
    }

    public static string AuthorsName
    {
        get
        {
            return ResourceManager.GetString("AuthorsName", resourceCulture);
        }
    }

    public static string Browse
    {
        get
        {
            return ResourceManager.GetString("Browse", resourceCulture);
        }
    }

    public static string Cancel
    {
        get
        {
            return ResourceManager.GetString("Cancel", resourceCulture);
        }
    }

    public static string City
    {
        get
        {
            return ResourceManager.GetString("City", resourceCulture);
        }
    }

    public static string Classification
    {
        get
        {
            return ResourceManager.GetString("Classification", resourceCulture);
        }
    }

    public static string ClassificationAltName
    {
        get
        {
            return ResourceManager.GetString("ClassificationAltName", resourceCulture);
        }
    }

    public static string ClassificationFieldName
    {
        get
        {
            return ResourceManager.GetString("ClassificationFieldName", resourceCulture);
        }
    }

    public static string ClassificationSetting
    {
        get
        {
            return ResourceManager.GetString("ClassificationSetting", resourceCulture);
        }
    }

    public static string ClassificationSystemEdition
    {
        get
        {
            return ResourceManager.GetString("ClassificationSystemEdition", resourceCulture);
        }
    }

    public static string ClassificationSystemName
    {
        get
        {
            return ResourceManager.GetString("ClassificationSystemName", resourceCulture);
        }
    }

    public static string ClassificationSystemSource
    {
        get
        {
            return ResourceManager.GetString("ClassificationSystemSource", resourceCulture);
        }
    }

    public static string CloneSetup
    {
        get
        {
            return ResourceManager.GetString("CloneSetup", resourceCulture);
        }
    }

    public static string Country
    {
        get
        {
            return ResourceManager.GetString("Country", resourceCulture);
        }
    }

    public static string CreateNewSetup
    {
        get
        {
            return ResourceManager.GetString("CreateNewSetup", resourceCulture);
        }
    }

    public static string CurrentOptions
    {
        get
        {
            return ResourceManager.GetString("CurrentOptions", resourceCulture);
        }
    }

    public static string CurrentSelectedSetup
    {
        get
        {
            return ResourceManager.GetString("CurrentSelectedSetup", resourceCulture);
        }
    }

    public static string Default
    {
        get
        {
            return ResourceManager.GetString("Default", resourceCulture);
        }
    }

    public static string DefaultFileName
    {
        get
        {
            return ResourceManager.GetString("DefaultFileName", resourceCulture);
        }
    }

    public static string DefaultPhase
    {
        get
        {
            return ResourceManager.GetString("DefaultPhase", resourceCulture);
        }
    }

    public static string DeleteOldSetups
    {
        get
        {
            return ResourceManager.GetString("DeleteOldSetups", resourceCulture);
        }
    }

    public static string DeleteSelectedSetup
    {
        get
        {
            return ResourceManager.GetString("DeleteSelectedSetup", resourceCulture);
        }
    }

    public static string Description
    {
        get
        {
            return ResourceManager.GetString("Description", resourceCulture);
        }
    }

    public static string DetailLevelExtraLow
    {
        get
        {
            return ResourceManager.GetString("DetailLevelExtraLow", resourceCulture);
        }
    }

    public static string DetailLevelHigh
    {
        get
        {
            return ResourceManager.GetString("DetailLevelHigh", resourceCulture);
        }
    }

    public static string DetailLevelLow
    {
        get
        {
            return ResourceManager.GetString("DetailLevelLow", resourceCulture);
        }
    }

    public static string DetailLevelMedium
    {
        get
        {
            return ResourceManager.GetString("DetailLevelMedium", resourceCulture);
        }
    }

    public static string DistributionPoint
    {
        get
        {
            return ResourceManager.GetString("DistributionPoint", resourceCulture);
        }
    }

    public static string DocNotSaved
    {
        get
        {
            return ResourceManager.GetString("DocNotSaved", resourceCulture);
        }
    }

    public static string DocumentationLocation
    {
        get
        {
            return ResourceManager.GetString("DocumentationLocation", resourceCulture);
        }
    }

    public static string Edition
    {
        get
        {
            return ResourceManager.GetString("Edition", resourceCulture);
        }
    }

    public static string EditionDate
    {
        get
        {
            return ResourceManager.GetString("EditionDate", resourceCulture);
        }
    }

    public static string Export
    {
        get
        {
            return ResourceManager.GetString("Export", resourceCulture);
        }
    }

    public static string ExportBaseQuantities
    {
        get
        {
            return ResourceManager.GetString("ExportBaseQuantities", resourceCulture);
        }
    }

    public static string ExportBoundingBox
    {
        get
        {
            return ResourceManager.GetString("ExportBoundingBox", resourceCulture);
        }
    }

    public static string ExportElementsVisibleInView
    {
        get
        {
            return ResourceManager.GetString("ExportElementsVisibleInView", resourceCulture);
        }
    }

    public static string ExportIFC
    {
        get
        {
            return ResourceManager.GetString("ExportIFC", resourceCulture);
        }
    }

    public static string ExportIFCCommonPropertySets
    {
        get
        {
            return ResourceManager.GetString("ExportIFCCommonPropertySets", resourceCulture);
        }
    }

    public static string ExportInternalRevitPropertySets
    {
        get
        {
            return ResourceManager.GetString("ExportInternalRevitPropertySets", resourceCulture);
        }
    }

    public static string ExportLinkedFiles
    {
        get
        {
            return ResourceManager.GetString("ExportLinkedFiles", resourceCulture);
        }
    }

    public static string ExportPartsAsBuildingElements
    {
        get
        {
            return ResourceManager.GetString("ExportPartsAsBuildingElements", resourceCulture);
        }
    }

    public static string ExportPlanViewElements
    {
        get
        {
            return ResourceManager.GetString("ExportPlanViewElements", resourceCulture);
        }
    }

    public static string ExportRevitPropertySets
    {
        get
        {
            return ResourceManager.GetString("ExportRevitPropertySets", resourceCulture);
        }
    }

    public static string ExportRoomsInView
    {
        get
        {
            return ResourceManager.GetString("ExportRoomsInView", resourceCulture);
        }
    }

    public static string ExportSchedulesAsPropertySets
    {
        get
        {
            return ResourceManager.GetString("ExportSchedulesAsPropertySets", resourceCulture);
        }
    }

    public static string ExportSchedulesAsPsets
    {
        get
        {
            return ResourceManager.GetString("ExportSchedulesAsPsets", resourceCulture);
        }
    }

    public static string ExportSolidModelsWhenPossible
    {
        get
        {
            return ResourceManager.GetString("ExportSolidModelsWhenPossible", resourceCulture);
        }
    }

    public static string ExportSpecificSchedules
    {
        get
        {
            return ResourceManager.GetString("ExportSpecificSchedules", resourceCulture);
        }
    }

    public static string ExportUserDefinedParameterMappingTable
    {
        get
        {
            return ResourceManager.GetString("ExportUserDefinedParameterMappingTable", resourceCulture);
        }
    }

    public static string ExportUserDefinedPropertySets
    {
        get
        {
            return ResourceManager.GetString("ExportUserDefinedPropertySets", resourceCulture);
        }
    }

    public static string ExportUserDefinedPsetsFileName
    {
        get
        {
            return ResourceManager.GetString("ExportUserDefinedPsetsFileName", resourceCulture);
        }
    }

    public static string ExportVisibleElementsInView
    {
        get
        {
            return ResourceManager.GetString("ExportVisibleElementsInView", resourceCulture);
        }
    }

    public static string FileDescription
    {
        get
        {
            return ResourceManager.GetString("FileDescription", resourceCulture);
        }
    }

    public static string FileExists
    {
        get
        {
            return ResourceManager.GetString("FileExists", resourceCulture);
        }
    }

    public static string FileHeader
    {
        get
        {
            return ResourceManager.GetString("FileHeader", resourceCulture);
        }
    }

    public static string FileHeaderInformation
    {
        get
        {
            return ResourceManager.GetString("FileHeaderInformation", resourceCulture);
        }
    }

    public static string FileName
    {
        get
        {
            return ResourceManager.GetString("FileName", resourceCulture);
        }
    }

    public static string FileSchema
    {
        get
        {
            return ResourceManager.GetString("FileSchema", resourceCulture);
        }
    }

    public static string FileType
    {
        get
        {
            return ResourceManager.GetString("FileType", resourceCulture);
        }
    }

    public static string FileVersion
    {
        get
        {
            return ResourceManager.GetString("FileVersion", resourceCulture);
        }
    }

    public static string General
    {
        get
        {
            return ResourceManager.GetString("General", resourceCulture);
        }
    }

    public static string Help
    {
        get
        {
            return ResourceManager.GetString("Help", resourceCulture);
        }
    }

    public static string Home
    {
        get
        {
            return ResourceManager.GetString("Home", resourceCulture);
        }
    }

    public static string IFC
    {
        get
        {
            return ResourceManager.GetString("IFC", resourceCulture);
        }
    }

    public static string IFC2x3FM
    {
        get
        {
            return ResourceManager.GetString("IFC2x3FM", resourceCulture);
        }
    }

    public static string IFC4DTV
    {
        get
        {
            return ResourceManager.GetString("IFC4DTV", resourceCulture);
        }
    }

    public static string IFC4RV
    {
        get
        {
            return ResourceManager.GetString("IFC4RV", resourceCulture);
        }
    }

    public static string IFC4x3
    {
        get
        {
            return ResourceManager.GetString("IFC4x3", resourceCulture);
        }
    }

    public static string IFCAssignments
    {
        get
        {
            return ResourceManager.GetString("IFCAssignments", resourceCulture);
        }
    }

    public static string IFCExport
    {
        get
        {
            return ResourceManager.GetString("IFCExport", resourceCulture);
        }
    }

    public static string IFCExportProcessError
    {
        get
        {
            return ResourceManager.GetString("IFCExportProcessError", resourceCulture);
        }
    }

    public static string IFCExportProcessGenericError
    {
        get
        {
            return ResourceManager.GetString("IFCExportProcessGenericError", resourceCulture);
        }
    }

    public static string IFCExt
    {
        get
        {
            return ResourceManager.GetString("IFCExt", resourceCulture);
        }
    }

    public static string IFCFiles
    {
        get
        {
            return ResourceManager.GetString("IFCFiles", resourceCulture);
        }
    }

    public static string IFCMVD2x3CV2
    {
        get
        {
            return ResourceManager.GetString("IFCMVD2x3CV2", resourceCulture);
        }
    }

    public static string IFCMVD4CV2
    {
        get
        {
            return ResourceManager.GetString("IFCMVD4CV2", resourceCulture);
        }
    }

    public static string IFCMVDBCA
    {
        get
        {
            return ResourceManager.GetString("IFCMVDBCA", resourceCulture);
        }
    }

    public static string IFCMVDFMExtendedHandOver
    {
        get
        {
            return ResourceManager.GetString("IFCMVDFMExtendedHandOver", resourceCulture);
        }
    }

    public static string IFCMVDFMHandOver
    {
        get
        {
            return ResourceManager.GetString("IFCMVDFMHandOver", resourceCulture);
        }
    }

    public static string IFCMVDGSA
    {
        get
        {
            return ResourceManager.GetString("IFCMVDGSA", resourceCulture);
        }
    }

    public static string IFCUnknown
    {
        get
        {
            return ResourceManager.GetString("IFCUnknown", resourceCulture);
        }
    }

    public static string IFCVersion
    {
        get
        {
            return ResourceManager.GetString("IFCVersion", resourceCulture);
        }
    }

    public static string IFCVersion2x2
    {
        get
        {
            return ResourceManager.GetString("IFCVersion2x2", resourceCulture);
        }
    }

    public static string IFCVersion2x3
    {
        get
        {
            return ResourceManager.GetString("IFCVersion2x3", resourceCulture);
        }
    }

    public static string IFCVersionSelected
    {
        get
        {
            return ResourceManager.GetString("IFCVersionSelected", resourceCulture);
        }
    }

    public static string IFCVersionUnrecognized
    {
        get
        {
            return ResourceManager.GetString("IFCVersionUnrecognized", resourceCulture);
        }
    }

    public static string IFCXML
    {
        get
        {
            return ResourceManager.GetString("IFCXML", resourceCulture);
        }
    }

    public static string IFCXMLExt
    {
        get
        {
            return ResourceManager.GetString("IFCXMLExt", resourceCulture);
        }
    }

    public static string IFCXMLFiles
    {
        get
        {
            return ResourceManager.GetString("IFCXMLFiles", resourceCulture);
        }
    }

    public static string IFCXMLZIP
    {
        get
        {
            return ResourceManager.GetString("IFCXMLZIP", resourceCulture);
        }
    }

    public static string IFCXMLZIPExt
    {
        get
        {
            return ResourceManager.GetString("IFCXMLZIPExt", resourceCulture);
        }
    }

    public static string IFCXMLZIPFiles
    {
        get
        {
            return ResourceManager.GetString("IFCXMLZIPFiles", resourceCulture);
        }
    }

    public static string IFCZIP
    {
        get
        {
            return ResourceManager.GetString("IFCZIP", resourceCulture);
        }
    }

    public static string IFCZIPExt
    {
        get
        {
            return ResourceManager.GetString("IFCZIPExt", resourceCulture);
        }
    }

    public static string IFCZIPFiles
    {
        get
        {
            return ResourceManager.GetString("IFCZIPFiles", resourceCulture);
        }
    }

    public static string IncludeIfcSiteElevation
    {
        get
        {
            return ResourceManager.GetString("IncludeIfcSiteElevation", resourceCulture);
        }
    }

    public static string IncludeSpaceBoundaries
    {
        get
        {
            return ResourceManager.GetString("IncludeSpaceBoundaries", resourceCulture);
        }
    }

    public static string InSessionConfiguration
    {
        get
        {
            return ResourceManager.GetString("InSessionConfiguration", resourceCulture);
        }
    }

    public static string InternalAddress
    {
        get
        {
            return ResourceManager.GetString("InternalAddress", resourceCulture);
        }
    }

    public static string InternalLocation
    {
        get
        {
            return ResourceManager.GetString("InternalLocation", resourceCulture);
        }
    }

    public static string LevelOfDetail
    {
        get
        {
            return ResourceManager.GetString("LevelOfDetail", resourceCulture);
        }
    }

    public static string LinkInstanceExportCantCreateDoc
    {
        get
        {
            return ResourceManager.GetString("LinkInstanceExportCantCreateDoc", resourceCulture);
        }
    }

    public static string LinkInstanceExportCantFindDoc
    {
        get
        {
            return ResourceManager.GetString("LinkInstanceExportCantFindDoc", resourceCulture);
        }
    }

    public static string LinkInstanceExportErrorMain
    {
        get
        {
            return ResourceManager.GetString("LinkInstanceExportErrorMain", resourceCulture);
        }
    }

    public static string LinkInstanceExportErrorPath
    {
        get
        {
            return ResourceManager.GetString("LinkInstanceExportErrorPath", resourceCulture);
        }
    }

    public static string LinkInstanceExportHasReflection
    {
        get
        {
            return ResourceManager.GetString("LinkInstanceExportHasReflection", resourceCulture);
        }
    }

    public static string LinkInstanceExportNonConformal
    {
        get
        {
            return ResourceManager.GetString("LinkInstanceExportNonConformal", resourceCulture);
        }
    }

    public static string LinkInstanceExportScaled
    {
        get
        {
            return ResourceManager.GetString("LinkInstanceExportScaled", resourceCulture);
        }
    }

    public static string ManditoryFieldsNotEmpty
    {
        get
        {
            return ResourceManager.GetString("ManditoryFieldsNotEmpty", resourceCulture);
        }
    }

    public static string ModifySetup
    {
        get
        {
            return ResourceManager.GetString("ModifySetup", resourceCulture);
        }
    }

    public static string ModifySetupTitle
    {
        get
        {
            return ResourceManager.GetString("ModifySetupTitle", resourceCulture);
        }
    }

    public static string MultipleFiles
    {
        get
        {
            return ResourceManager.GetString("MultipleFiles", resourceCulture);
        }
    }

    public static string Name
    {
        get
        {
            return ResourceManager.GetString("Name", resourceCulture);
        }
    }

    public static string NewExportSetup
    {
        get
        {
            return ResourceManager.GetString("NewExportSetup", resourceCulture);
        }
    }

    public static string NewName
    {
        get
        {
            return ResourceManager.GetString("NewName", resourceCulture);
        }
    }

    public static string Next
    {
        get
        {
            return ResourceManager.GetString("Next", resourceCulture);
        }
    }

    public static string Office
    {
        get
        {
            return ResourceManager.GetString("Office", resourceCulture);
        }
    }

    public static string OK
    {
        get
        {
            return ResourceManager.GetString("OK", resourceCulture);
        }
    }

    public static string Options
    {
        get
        {
            return ResourceManager.GetString("Options", resourceCulture);
        }
    }

    public static string Organization
    {
        get
        {
            return ResourceManager.GetString("Organization", resourceCulture);
        }
    }

    public static string OriginalName
    {
        get
        {
            return ResourceManager.GetString("OriginalName", resourceCulture);
        }
    }

    public static string PhaseToExport
    {
        get
        {
            return ResourceManager.GetString("PhaseToExport", resourceCulture);
        }
    }

    public static string POBox
    {
        get
        {
            return ResourceManager.GetString("POBox", resourceCulture);
        }
    }

    public static string PostalCode
    {
        get
        {
            return ResourceManager.GetString("PostalCode", resourceCulture);
        }
    }

    public static string ProjectToExport
    {
        get
        {
            return ResourceManager.GetString("ProjectToExport", resourceCulture);
        }
    }

    public static string PropertySets
    {
        get
        {
            return ResourceManager.GetString("PropertySets", resourceCulture);
        }
    }

    public static string PropertySetsIFCCommon
    {
        get
        {
            return ResourceManager.GetString("PropertySetsIFCCommon", resourceCulture);
        }
    }

    public static string PropertySetsIFCCommonPlusUserDefined
    {
        get
        {
            return ResourceManager.GetString("PropertySetsIFCCommonPlusUserDefined", resourceCulture);
        }
    }

    public static string PropertySetsInternalRevit
    {
        get
        {
            return ResourceManager.GetString("PropertySetsInternalRevit", resourceCulture);
        }
    }

    public static string PropertySetsInternalRevitPlusUserDefined
    {
        get
        {
            return ResourceManager.GetString("PropertySetsInternalRevitPlusUserDefined", resourceCulture);
        }
    }

    public static string PropertySetsNone
    {
        get
        {
            return ResourceManager.GetString("PropertySetsNone", resourceCulture);
        }
    }

    public static string PropertySetsRevitPlusIFC
    {
        get
        {
            return ResourceManager.GetString("PropertySetsRevitPlusIFC", resourceCulture);
        }
    }

    public static string PropertySetsRevitPlusIFCPlusUserDefined
    {
        get
        {
            return ResourceManager.GetString("PropertySetsRevitPlusIFCPlusUserDefined", resourceCulture);
        }
    }

    public static string PropertySetsSchedules
    {
        get
        {
            return ResourceManager.GetString("PropertySetsSchedules", resourceCulture);
        }
    }

    public static string PropertySetsSchedulesPlusIFC
    {
        get
        {
            return ResourceManager.GetString("PropertySetsSchedulesPlusIFC", resourceCulture);
        }
    }

    public static string PropertySetsSchedulesPlusIFCPlusUserDefined
    {
        get
        {
            return ResourceManager.GetString("PropertySetsSchedulesPlusIFCPlusUserDefined", resourceCulture);
        }
    }

    public static string PropertySetsSchedulesPlusRevit
    {
        get
        {
            return ResourceManager.GetString("PropertySetsSchedulesPlusRevit", resourceCulture);
        }
    }

    public static string PropertySetsSchedulesPlusRevitPlusIFC
    {
        get
        {
            return ResourceManager.GetString("PropertySetsSchedulesPlusRevitPlusIFC", resourceCulture);
        }
    }

    public static string PropertySetsSchedulesPlusRevitPlusIFCPlusUserDefined
    {
        get
        {
            return ResourceManager.GetString("PropertySetsSchedulesPlusRevitPlusIFCPlusUserDefined", resourceCulture);
        }
    }

    public static string PropertySetsSchedulesPlusRevitPlusUserDefined
    {
        get
        {
            return ResourceManager.GetString("PropertySetsSchedulesPlusRevitPlusUserDefined", resourceCulture);
        }
    }

    public static string PropertySetsSchedulesPlusUserDefined
    {
        get
        {
            return ResourceManager.GetString("PropertySetsSchedulesPlusUserDefined", resourceCulture);
        }
    }

    public static string PropertySetsUnrecognized
    {
        get
        {
            return ResourceManager.GetString("PropertySetsUnrecognized", resourceCulture);
        }
    }

    public static string PropertySetsUserDefined
    {
        get
        {
            return ResourceManager.GetString("PropertySetsUserDefined", resourceCulture);
        }
    }

    public static string Purpose
    {
        get
        {
            return ResourceManager.GetString("Purpose", resourceCulture);
        }
    }

    public static string RenameExportSetup
    {
        get
        {
            return ResourceManager.GetString("RenameExportSetup", resourceCulture);
        }
    }

    public static string RenameSelectedSetup
    {
        get
        {
            return ResourceManager.GetString("RenameSelectedSetup", resourceCulture);
        }
    }

    public static string SaveSetupAndClose
    {
        get
        {
            return ResourceManager.GetString("SaveSetupAndClose", resourceCulture);
        }
    }

    public static string SelectOneOrMoreProjects
    {
        get
        {
            return ResourceManager.GetString("SelectOneOrMoreProjects", resourceCulture);
        }
    }

    public static string Setup
    {
        get
        {
            return ResourceManager.GetString("Setup", resourceCulture);
        }
    }

    public static string Site
    {
        get
        {
            return ResourceManager.GetString("Site", resourceCulture);
        }
    }

    public static string SourceFileName
    {
        get
        {
            return ResourceManager.GetString("SourceFileName", resourceCulture);
        }
    }

    public static string SourcePublisher
    {
        get
        {
            return ResourceManager.GetString("SourcePublisher", resourceCulture);
        }
    }

    public static string SpaceBoundaries
    {
        get
        {
            return ResourceManager.GetString("SpaceBoundaries", resourceCulture);
        }
    }

    public static string SpaceBoundaries1stLevel
    {
        get
        {
            return ResourceManager.GetString("SpaceBoundaries1stLevel", resourceCulture);
        }
    }

    public static string SpaceBoundaries2ndLevel
    {
        get
        {
            return ResourceManager.GetString("SpaceBoundaries2ndLevel", resourceCulture);
        }
    }

    public static string SpaceBoundariesNone
    {
        get
        {
            return ResourceManager.GetString("SpaceBoundariesNone", resourceCulture);
        }
    }

    public static string SpaceBoundariesUnrecognized
    {
        get
        {
            return ResourceManager.GetString("SpaceBoundariesUnrecognized", resourceCulture);
        }
    }

    public static string SplitWallsColumsDuctsByLevel
    {
        get
        {
            return ResourceManager.GetString("SplitWallsColumsDuctsByLevel", resourceCulture);
        }
    }

    public static string State
    {
        get
        {
            return ResourceManager.GetString("State", resourceCulture);
        }
    }

    public static string StoreIFCGUID
    {
        get
        {
            return ResourceManager.GetString("StoreIFCGUID", resourceCulture);
        }
    }

    public static string TessellationDetails
    {
        get
        {
            return ResourceManager.GetString("TessellationDetails", resourceCulture);
        }
    }

    public static string UnkownAltUIVer
    {
        get
        {
            return ResourceManager.GetString("UnkownAltUIVer", resourceCulture);
        }
    }

    public static string UpdateExportSetups
    {
        get
        {
            return ResourceManager.GetString("UpdateExportSetups", resourceCulture);
        }
    }

    public static string UpdateProjectAddress
    {
        get
        {
            return ResourceManager.GetString("UpdateProjectAddress", resourceCulture);
        }
    }

    public static string UpdateProjectInformation
    {
        get
        {
            return ResourceManager.GetString("UpdateProjectInformation", resourceCulture);
        }
    }

    public static string Use2DRoomBoundariesForRoomVolume
    {
        get
        {
            return ResourceManager.GetString("Use2DRoomBoundariesForRoomVolume", resourceCulture);
        }
    }

    public static string UseActiveViewForGeometry
    {
        get
        {
            return ResourceManager.GetString("UseActiveViewForGeometry", resourceCulture);
        }
    }

    public static string UseCoarseTessellation
    {
        get
        {
            return ResourceManager.GetString("UseCoarseTessellation", resourceCulture);
        }
    }

    public static string UseCoarseTessellationForBReps
    {
        get
        {
            return ResourceManager.GetString("UseCoarseTessellationForBReps", resourceCulture);
        }
    }

    public static string UseFamilyAndTypeNameForReference
    {
        get
        {
            return ResourceManager.GetString("UseFamilyAndTypeNameForReference", resourceCulture);
        }
    }

    public static string UseFamilyAndTypeNameForReferences
    {
        get
        {
            return ResourceManager.GetString("UseFamilyAndTypeNameForReferences", resourceCulture);
        }
    }

    public static string UserDefined
    {
        get
        {
            return ResourceManager.GetString("UserDefined", resourceCulture);
        }
    }

    public static string UserDefinedParameterMappingTable
    {
        get
        {
            return ResourceManager.GetString("UserDefinedParameterMappingTable", resourceCulture);
        }
    }

    public static string UserDefinedParameterSets
    {
        get
        {
            return ResourceManager.GetString("UserDefinedParameterSets", resourceCulture);
        }
    }

    public static string UserDefinedPurpose
    {
        get
        {
            return ResourceManager.GetString("UserDefinedPurpose", resourceCulture);
        }
    }

    public static string UseRoomBoundariesForRoomVolume
    {
        get
        {
            return ResourceManager.GetString("UseRoomBoundariesForRoomVolume", resourceCulture);
        }
    }

    public static string ValidPathExists
    {
        get
        {
            return ResourceManager.GetString("ValidPathExists", resourceCulture);
        }
    }

    public static string ValueSetByExportOption
    {
        get
        {
            return ResourceManager.GetString("ValueSetByExportOption", resourceCulture);
        }
    }

    public static string ValueSetOnExport
    {
        get
        {
            return ResourceManager.GetString("ValueSetOnExport", resourceCulture);
        }
    }

    public static string Version
    {
        get
        {
            return ResourceManager.GetString("Version", resourceCulture);
        }
    }

    public static string VersionNumber
    {
        get
        {
            return ResourceManager.GetString("VersionNumber", resourceCulture);
        }
    }
}
