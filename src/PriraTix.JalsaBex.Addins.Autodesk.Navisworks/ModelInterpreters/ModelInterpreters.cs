using Autodesk.Navisworks.Api;
using JalsaBex.Common.BIMModeling;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.ModelInterpreters
{
    /// <summary>
    /// How the elements of a model are identified: by the application the model comes from.
    /// </summary>
    public interface IModelInterpreter
    {
        /// <summary>
        /// CreateFromGuid compares this value with the stored GUID without regard to case.
        /// </summary>
        string Guid { get; }
    }

    public class RevitInterpreter : IModelInterpreter
    {
        public string Guid => InterpreterGuidValues.RevitInterpreterGuidString;
    }

    public class IfcInterpreter : IModelInterpreter
    {
        public string Guid => InterpreterGuidValues.IfcInterpreterGuidString;
    }

    public class GenericInterpreter : IModelInterpreter
    {
        public string Guid => InterpreterGuidValues.GenericInterpreterGuidString;
    }

    public static class ModelInterpreterFactory
    {
        /// <summary>
        /// Each interpreter exists once, and the factory methods always return these shared objects
        /// rather than new ones. CreateFromGuid takes the first entry that matches.
        /// </summary>
        private static readonly IModelInterpreter[] Interpreters = { new RevitInterpreter(), new IfcInterpreter(), new GenericInterpreter() };

        /// <summary>
        /// Returns the first registered instance assignable to T. If no entry is a T, it returns
        /// default, which is null.
        /// </summary>
        public static T GetInterpreterOrDefault<T>() where T : IModelInterpreter
        {
            return Interpreters.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// The interpreter with that GUID; the generic one for an unknown GUID.
        /// </summary>
        public static IModelInterpreter CreateFromGuid(string guid)
        {
            // An ordinal, case-insensitive match, so an upper-case GUID string still resolves. A
            // null or unknown guid matches nothing and falls back to the generic interpreter.
            return Interpreters.FirstOrDefault(i => string.Equals(i.Guid, guid, StringComparison.OrdinalIgnoreCase))
                   ?? GetInterpreterOrDefault<GenericInterpreter>();
        }

        /// <summary>
        /// Revit for models from .rvt files (or SVF files exported from Revit), IFC for .ifc files, generic otherwise.
        /// </summary>
        public static IModelInterpreter CreateFromModel(Model model)
        {
            var extension = GetModelExtension(model);

            // && binds tighter than ||, so an .rvt extension alone is enough. The descendant scan
            // runs only for SVF models and stops at the first item that has the category.
            if (extension == ".rvt" || IsModelFromSvfFile(model) && model.RootItem.Descendants.Any(i => i.PropertyCategories.FindCategoryByName("LcSvf_Element ID") != null))
            {
                return GetInterpreterOrDefault<RevitInterpreter>();
            }

            return extension == ".ifc" ? GetInterpreterOrDefault<IfcInterpreter>() : GetInterpreterOrDefault<GenericInterpreter>();
        }

        public static bool IsModelFromSvfFile(Model model)
        {
            var extension = GetModelExtension(model);
            // Both literals are lower case because GetModelExtension lowers the extension before
            // returning it.
            return extension == ".svf" || extension == ".svfzip";
        }

        /// <summary>
        /// The lower-case extension of the model's source file (of its own file when it has no source).
        /// </summary>
        public static string GetModelExtension(Model model)
        {
            // An empty or null SourceFileName falls back to FileName. A null FileName becomes "",
            // which has no extension, so such a model is treated as generic.
            var path = string.IsNullOrEmpty(model.SourceFileName) ? model.FileName : model.SourceFileName;
            return NavisworksHelpers.GetFileExtensionFromPath(path ?? string.Empty).ToLowerInvariant();
        }
    }
}
