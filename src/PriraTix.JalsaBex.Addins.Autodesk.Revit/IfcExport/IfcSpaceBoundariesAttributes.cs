/*
 * Maps an integer space-boundary level to its display label. Levels 0, 1 and 2 have their own
 * localized labels, and any other value shows the unrecognized label.
 */
namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.IfcExport;

public class IfcSpaceBoundariesAttributes
{
	public int Level { get; set; }

	public IfcSpaceBoundariesAttributes(int level)
	{
		Level = level;
	}

	public override string ToString()
	{
		switch (Level)
		{
		case 0:
			return IFCExporterUIOverride_Resources.SpaceBoundariesNone;
		case 1:
			return IFCExporterUIOverride_Resources.SpaceBoundaries1stLevel;
		case 2:
			return IFCExporterUIOverride_Resources.SpaceBoundaries2ndLevel;
		default:
			return IFCExporterUIOverride_Resources.SpaceBoundariesUnrecognized;
		}
	}
}
