/*
 * Wraps a Revit IFCVersion value and supplies its localized display name for the IFC export
 * settings. Each known enum member selects one resource string.
 */
using Autodesk.Revit.DB;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.IfcExport;

public class IfcVersionAttributes
{
	public global::Autodesk.Revit.DB.IFCVersion Version { get; set; }

	public IfcVersionAttributes(global::Autodesk.Revit.DB.IFCVersion version)
	{
		Version = version;
	}

	public override string ToString()
	{
		switch (Version)
		{
		case global::Autodesk.Revit.DB.IFCVersion.IFC2x2:
			return IFCExporterUIOverride_Resources.IFCVersion2x2;
		case global::Autodesk.Revit.DB.IFCVersion.IFC2x3:
			return IFCExporterUIOverride_Resources.IFCVersion2x3;
		case global::Autodesk.Revit.DB.IFCVersion.IFC2x3CV2:
			return IFCExporterUIOverride_Resources.IFCMVD2x3CV2;
		// Several cases select resources whose names differ from the enum member, so the label
		// shown is whatever that resource holds.
		case global::Autodesk.Revit.DB.IFCVersion.IFC4:
			return IFCExporterUIOverride_Resources.IFCMVD4CV2;
		case global::Autodesk.Revit.DB.IFCVersion.IFCBCA:
			return IFCExporterUIOverride_Resources.IFCMVDBCA;
		// IFCCOBIE selects the IFCMVDGSA resource, not one named after the enum member.
		case global::Autodesk.Revit.DB.IFCVersion.IFCCOBIE:
			return IFCExporterUIOverride_Resources.IFCMVDGSA;
		case global::Autodesk.Revit.DB.IFCVersion.IFC2x3FM:
			return IFCExporterUIOverride_Resources.IFC2x3FM;
		case global::Autodesk.Revit.DB.IFCVersion.IFC4DTV:
			return IFCExporterUIOverride_Resources.IFC4DTV;
		case global::Autodesk.Revit.DB.IFCVersion.IFC4RV:
			return IFCExporterUIOverride_Resources.IFC4RV;
		case global::Autodesk.Revit.DB.IFCVersion.IFC2x3BFM:
			return IFCExporterUIOverride_Resources.IFCMVDFMHandOver;
		case global::Autodesk.Revit.DB.IFCVersion.IFC4x3:
			return IFCExporterUIOverride_Resources.IFC4x3;
		// Any IFCVersion value without a case here shows the unrecognized label.
		default:
			return IFCExporterUIOverride_Resources.IFCVersionUnrecognized;
		}
	}
}
