/*
 * Locates the bundled Revit files folder, Resources\RevitFiles, beside the executing assembly. The
 * assembly directory is recomputed on each access.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using JalsaBex.Common.Reflection;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.FamilyModels;

internal static class ManagedPaths
{
	public const string REVIT_FILES_FOLDER_NAME = "Resources\\RevitFiles";

	public static string AssemblyDirectory => Assembly.GetExecutingAssembly().GetDirectoryPath();

	public static string GetResourcesDirectory()
	{
		return Path.Combine(AssemblyDirectory, "Resources\\RevitFiles");
	}
}
