/*
 * Wraps the tessellation level of detail used in IFC export and names the four preset values.
 */
using System.Globalization;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.IfcExport;

public class LevelOfDetailAttributes
{
	public double TessellationLevelOfDetail { get; set; }

	public LevelOfDetailAttributes(double tessellationLevelOfDetail)
	{
		TessellationLevelOfDetail = tessellationLevelOfDetail;
	}

	public override string ToString()
	{
		double levelOfDetail = TessellationLevelOfDetail;
		// Exact equality works for the presets because 0.25, 0.5, 0.75 and 1.0 are exact in
		// binary. A value such as 0.6 matches none of them and prints as "0.6" in the invariant
		// culture.
		if (levelOfDetail == 0.25)
		{
			return IFCExporterUIOverride_Resources.DetailLevelExtraLow;
		}
		if (levelOfDetail == 0.5)
		{
			return IFCExporterUIOverride_Resources.DetailLevelLow;
		}
		if (levelOfDetail == 0.75)
		{
			return IFCExporterUIOverride_Resources.DetailLevelMedium;
		}
		if (levelOfDetail == 1.0)
		{
			return IFCExporterUIOverride_Resources.DetailLevelHigh;
		}
		return TessellationLevelOfDetail.ToString(CultureInfo.InvariantCulture);
	}
}
