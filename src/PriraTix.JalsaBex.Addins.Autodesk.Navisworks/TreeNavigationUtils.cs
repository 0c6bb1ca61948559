using Autodesk.Navisworks.Api;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks;

/// <summary>
/// Walks the document's model tree: hidden and selected items per model, ancestors, and searches below an item.
/// </summary>
public static class TreeNavigationUtils
{
    /// <summary>
    /// The topmost hidden items of each model, by model (the items below a hidden item are hidden with it).
    /// </summary>
    public static Dictionary<Model, List<ModelItem>> FindAllHiddenElements(Document document)
    {
        var hiddenElements = new Dictionary<Model, List<ModelItem>>();

        foreach (var model in document.Models)
        {
            // Descent stops at the first hidden item, so its hidden children are not listed
            // separately.
            var hiddenItems = FindTopmostItems(model.RootItem, item => item.IsHidden).ToList();

            // Models with no hidden items are left out rather than mapped to empty lists.
            if (hiddenItems.Any())
            {
                hiddenElements[model] = hiddenItems;
            }
        }

        return hiddenElements;
    }

    /// <summary>
    /// The selected items, by the model they belong to.
    /// </summary>
    public static Dictionary<Model, List<ModelItem>> FindAllSelectedElements(Document document)
    {
        return document.CurrentSelection.SelectedItems
            .GroupBy(FindItemModelByAncestors)
            .Where(g => g.Key != null)
            .ToDictionary(g => g.Key, g => g.ToList());
    }

    /// <summary>
    /// Replaces each container (model, layer, collection) by the first items below it that are not containers.
    /// </summary>
    public static List<ModelItem> ExpandModelItemContainersRecursively(List<ModelItem> items)
    {
        return items
            .SelectMany(item => item.IsContainer() ? ExpandModelItemContainersRecursively(item.Children.ToList()) : new List<ModelItem> { item })
            .ToList();
    }

    /// <summary>
    /// The item or its nearest ancestor that matches, not looking above an item where <paramref name="stop"/> holds.
    /// </summary>
    public static ModelItem FindFirstAncestorOrSelf(ModelItem item, Func<ModelItem, bool> match, Func<ModelItem, bool> stop = null)
    {
        foreach (var current in item.AncestorsAndSelf)
        {
            if (match(current))
            {
                return current;
            }

            // Match is tested before stop, so the stop item itself can still be returned.
            if (stop != null && stop(current))
            {
                return null;
            }
        }

        return null;
    }

    public static IEnumerable<ModelItem> FindItemsWithExplicitSelection(ModelItem item, SearchLocations searchLocations, SearchCondition searchConditions)
    {
        var search = new Search { Locations = searchLocations };
        // The search is limited to the given item and always runs on the active document.
        search.Selection.Add(item);
        search.SearchConditions.Add(searchConditions);

        return search.FindAll(Application.ActiveDocument, false);
    }

    /// <summary>
    /// The item's ancestors, nearest first.
    /// </summary>
    public static IEnumerable<ModelItem> GetAncestors(ModelItem item)
    {
        // AncestorsAndSelf starts with the item itself, hence Skip(1).
        return item.AncestorsAndSelf.Skip(1);
    }

    /// <summary>
    /// The model of the nearest model root at or above the item.
    /// </summary>
    public static Model FindItemModelByAncestors(ModelItem item)
    {
        return FindFirstAncestorOrSelf(item, ancestor => ancestor.HasModel)?.Model;
    }

    public static List<string> GetItemUniqueIds(this ModelItem item)
    {
        return ItemUniqueIdExtractor.GetItemUniqueIds(item);
    }

    private static IEnumerable<ModelItem> FindTopmostItems(ModelItem item, Func<ModelItem, bool> match)
    {
        // An item that matches is returned without its children. Otherwise the search continues in
        // each child.
        return match(item) ? new[] { item } : item.Children.SelectMany(child => FindTopmostItems(child, match));
    }
}
