/*
 * Lists the leaf Navisworks models that are currently visible as IFC publish sources. Each source
 * carries its root display name and a slash-joined path of ancestor names. The list is built on
 * first use and then cached, so later calls return it unchanged even if visibility changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Models.Publishing;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models.Publishing;
using Autodesk.Navisworks.Api;
using NavisworksApplication = Autodesk.Navisworks.Api.Application;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Services.IfcPublishing
{
    public class NavisworksIfcSourceModelsProvider : IPublishIfcSourceModelsProvider
    {
        IReadOnlyCollection<PublishIfcSourceModel> cachedModels;

        public IReadOnlyCollection<PublishIfcSourceModel> GetAllSourceModels()
        {
            // The list is built once, and every call after that returns the cached one.
            return cachedModels ?? RetrieveSourceModels();
        }

        IReadOnlyCollection<PublishIfcSourceModel> RetrieveSourceModels()
        {
            // A model is listed only if neither its root item nor any ancestor of it is hidden.
            cachedModels = NavisworksHelpers.FindAllLeafModels()
                .Where(m => IsModelItemVisible(m.RootItem))
                .Select(model => (PublishIfcSourceModel)new NavisworksPublishIfcSourceModel(model.RootItem.DisplayName, model, GetModelVirtualPath(model)))
                .ToList();

            return cachedModels;
        }

        /// <summary>
        /// Walks up through the parents recursively; the first hidden item gives false, and
        /// reaching an item with no parent gives true.
        /// </summary>
        public static bool IsModelItemVisible(ModelItem item)
        {
            if (item.IsHidden)
            {
                return false;
            }

            if (item.Parent == null)
            {
                return true;
            }

            return IsModelItemVisible(item.Parent);
        }

        /// <summary>
        /// Collects names from the root item upward, then reverses them so the outermost comes
        /// first; for example, root "B" under parent "A" gives "A/B".
        /// </summary>
        static string GetModelVirtualPath(Model model)
        {
            var namesList = new List<string>();
            var current = model.RootItem;

            do
            {
                namesList.Add(current.DisplayName);
                current = current.Parent;
            }
            while (current != null);

            return string.Join("/", namesList.AsEnumerable().Reverse());
        }
    }
}
