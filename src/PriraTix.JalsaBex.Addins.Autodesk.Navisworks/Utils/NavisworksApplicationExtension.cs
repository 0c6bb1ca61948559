/*
 * Reports whether a Navisworks document exists and holds at least one model, returning false for
 * null.
 */
using Autodesk.Navisworks.Api;
using System.Linq;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Utils
{
    static class NavisworksApplicationExtension
    {
        public static bool HasAvailableModels(this Document document) => document is not null && document.Models.Any();
    }
}
