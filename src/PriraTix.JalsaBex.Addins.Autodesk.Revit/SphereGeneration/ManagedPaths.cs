/*
 * Resolves the folder of Revit resource files by joining the executing assembly's directory with
 * Resources\RevitFiles, giving <assembly dir>\Resources\RevitFiles.
 */
using System.IO;
using System.Reflection;
using PriraTix.JalsaBex.Common.IOUtilities;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.SphereGeneration
{
    internal class ManagedPaths
    {
        public const string REVIT_FILES_FOLDER_NAME = "Resources\\RevitFiles";
        public static string AssemblyDirectory => PathUtils.GetAssemblyDirectory(Assembly.GetExecutingAssembly());
        public static string GetResourcesDirectory()
        {
            return Path.Combine(AssemblyDirectory, REVIT_FILES_FOLDER_NAME);
        }
    }
}
