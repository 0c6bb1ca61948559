using Autodesk.Navisworks.Api;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks
{
    public static partial class NavisworksHelpers
    {
        /// <summary>
        /// The active document's models that hold no other model.
        /// </summary>
        public static List<Model> FindAllLeafModels()
        {
            // The query runs eagerly into a new list, so later changes to the model set do not
            // alter the result.
            return Application.ActiveDocument.Models.Where(m => m.RootItem.IsLeafModel()).ToList();
        }
    }
}
