/*
 * Finds or loads the clash point family in a given document. Load first searches the document by
 * family name and, if that fails, loads the .rfa file from the bundled resources folder when the
 * file exists. It throws if neither step yields a family; once a family is found, later calls
 * return immediately.
 */
using System;
using System.IO;
using Autodesk.Revit.DB;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.FamilyModels;

internal class PointFamily
{
	private const string FAMILY_NAME = "Telrevex Konekt-Clash Point";

	private const string FAMILY_FILE_EXTENSION = "rfa";

	private readonly Document document;

	private readonly string familyFilePath;

	public bool IsLoaded => Family != null;

	public Family? Family { get; private set; }

	public PointFamily(Document document)
	{
		this.document = document;
		familyFilePath = BuildFamilyFilePath();
	}

	private static string BuildFamilyFilePath()
	{
		// The name contains no dot, so ChangeExtension appends .rfa to the name inside the
		// resources folder.
		return Path.ChangeExtension(Path.Combine(ManagedPaths.GetResourcesDirectory(), "Telrevex Konekt-Clash Point"), "rfa");
	}

	public void Load()
	{
		if (IsLoaded)
		{
			return;
		}
		Family = (Family)RevitUtils.FindElementByName(document, typeof(Family), "Telrevex Konekt-Clash Point");
		if (Family == null && File.Exists(familyFilePath))
		{
			// LoadFamily modifies the document, so Load must run inside an open transaction when
			// the family is not already present.
			document.LoadFamily(familyFilePath, out var family);
			Family = family;
		}
		if (!IsLoaded)
		{
			throw new InvalidOperationException("Failed to load the clash point family");
		}
	}
}
