using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Navisworks.Api;
using JalsaBex.Common.BIMModeling;
using JalsaBex.Common.Guards;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks;

/// <summary>
/// Provides GlobalId extraction for model items across different CAD sources.
/// Handles various native and exported metadata formats including:
/// IFC, Revit, SVF, and fallback generation.
/// </summary>
public class ItemUniqueIdExtractor
{
    /// <summary>
    /// The three categories below are looked up once, in the constructor. An item with an empty
    /// InstanceGuid keeps all of them null, so every Try* lookup returns null for it.
    /// </summary>
    private readonly ModelItem modelItem;

    // Metadata categories
    // they may be null for files without embedded metadata
    private readonly PropertyCategory? ifcCategory;
    private readonly PropertyCategory? revitElementCategory;
    private readonly PropertyCategory? svfRevitElementCategory;

    /// <summary>
    /// Extracts the unique identifiers associated with the specified model item.
    /// </summary>
    /// <remarks>If the item lacks a unique identifier, the first matching ancestor is used; otherwise its
    /// descendants are searched for valid unique identifiers.</remarks>
    /// <param name="item">The model item for which to retrieve unique identifiers.</param>
    /// <returns>A list of strings containing the unique identifiers found for the specified item. If
    /// no unique identifiers are found, an empty list is returned.</returns>
    public static List<string> GetItemUniqueIds(ModelItem item)
    {
        // The public overload always asks for the long formats, never the short IFC GUID.
        return GetItemUniqueIds(item, false);
    }

    /// <summary>
    /// Retrieves a list of unique identifiers for the specified model item.
    /// </summary>
    /// <remarks>This method first attempts to retrieve the unique identifier from the specified item and its
    /// ancestors. If no unique identifier is found, it searches through the children of the item, including nested
    /// children, to collect their unique identifiers.</remarks>
    /// <param name="item">The model item for which to retrieve unique identifiers. Cannot be <see langword="null"/>.</param>
    /// <param name="convertIdsToShortIfcGuidFormat">A boolean value indicating whether to convert the unique identifiers to the shorter IFC GUID format.</param>
    /// <returns>A list of strings containing the unique identifiers associated with the specified model item. The list will
    /// be empty if no unique identifiers are found.</returns>
    private static List<string> GetItemUniqueIds(ModelItem item, bool convertIdsToShortIfcGuidFormat)
    {
        // Sources are tried in order: the item's own ID, then one ancestor's ID, then every
        // matching descendant. The first two add at most one entry. The result is empty when
        // nothing matches.
        List<string> modelItemUniqueIds = new();
        string modelItemUniqueId = GetUniqueId(item);
        if (modelItemUniqueId is not null)
        {
            modelItemUniqueIds.Add(modelItemUniqueId);
        }
        else
        {
            // The item doesn't have a unique ID, so find the first ancestor that has one
            ModelItem ancestorItem = TreeNavigationUtils.FindFirstAncestorOrSelf(item, (ModelItem x) => !x.HasModel && x.InstanceGuid != Guid.Empty);
            if (ancestorItem != null)
            {
                // The ancestor passed the non-empty InstanceGuid check, which is the only null
                // case in GetUniqueId's guard.
                modelItemUniqueIds.Add(GetUniqueId(ancestorItem));
            }
            else
            {
                // No such ancestor, so collect the descendants that have an item GUID
                var childrenItemIds = TreeNavigationUtils
                    .FindItemsWithExplicitSelection(
                        item,
                        searchLocations: SearchLocations.DescendantsAndSelf,
                        searchConditions: SearchCondition.HasPropertyByName(PropertyCategoryNames.Item, DataPropertyNames.ItemGuid))
                   .Select(mi => GetUniqueId(mi, convertIdsToShortIfcGuidFormat));

                modelItemUniqueIds.AddRange(childrenItemIds);
            }
        }

        return modelItemUniqueIds;
    }

    /// <summary>
    /// Retrieves the Global ID of an element from the specified model item only if the element has BIM Metadata. Otherwise return null.
    /// </summary>
    /// <param name="item">The model item for which to retrieve the Global ID. Cannot be null.</param>
    /// <param name="convertIdsToShortIfcGuidFormat">A boolean value indicating whether the Global ID should be converted to the shorter Ifc GUID format.</param>
    /// <returns>The Global ID of the specified element, or null if the element or its 'Element' property is not found.</returns>
    public static string GetUniqueId(ModelItem item, bool convertIdsToShortIfcGuidFormat = false)
    {
        // The item must not be null. The constructor reads its InstanceGuid before any null check
        // runs.
        var extractor = new ItemUniqueIdExtractor(item);
        return extractor.GetUniqueId(convertIdsToShortIfcGuidFormat);
    }

    /// <summary>
    /// Gets Revit element unique ID from specified model item by navigating the ancestor chain
    /// until a Revit element ID is found or the root is reached.
    /// </summary>
    /// <param name="item">The model item to extract the Revit element ID from. If null, the method returns null.</param>
    /// <returns>The unique Revit element ID if found; otherwise, null.</returns>
    public static string GetRevitElementId(ModelItem item)
    {
        // Start from the current item and walk up through ancestors
        for (ModelItem current = item; current != null; current = current.Parent)
        {
            var extractor = new ItemUniqueIdExtractor(current);
            var revitElementId = extractor.FindRevitElementId();
            if (revitElementId != null)
            {
                return revitElementId;
            }
        }
        // No Revit element ID found in any ancestor - return null
        return null;
    }

    /// <summary>
    /// Only strings that parse as a positive Int32 pass. For example, "12345" is accepted, while
    /// "0", "-1", "ID123" and "3000000000" (above int.MaxValue) are rejected.
    /// </summary>
    private static bool ValidateRevitElementId(string value)
    {
        return value is not null // object is recognized as Revit element
               && int.TryParse(value, out int intValue) // non-numeric string
               && intValue > 0; // non-existing element, not recognized in Revit
    }

    /// <summary>
    /// The item must not be null: InstanceGuid is read unguarded.
    /// </summary>
    public ItemUniqueIdExtractor(ModelItem modelItem)
    {
        this.modelItem = modelItem;

        // If the item has no GUID, it cannot have metadata
        if (this.modelItem.InstanceGuid != Guid.Empty)
        {
            // 1. Find categories with metadata
            ifcCategory = modelItem.PropertyCategories.FindCategoryByName("LcIFCProperty");
            revitElementCategory = modelItem.PropertyCategories.FindCategoryByName("LcRevitData_Element");
            svfRevitElementCategory = modelItem.PropertyCategories.FindCategoryByName("LcSvf_Element ID");
        }
    }

    /// <summary>
    /// Gets unique ID of model item with immediate metadata. Useful for local object only,
    /// because it ignores metadata in ancestor items.
    /// </summary>
    /// <param name="convertToShortIfcGuid">Indicates whether the unique ID should be converted to a short IFC GUID format.</param>
    /// <returns>A string representing the unique ID of the model item</returns>
    /// <remarks>
    /// This method retrieves the unique ID based on the properties of the model item.
    /// It checks for a Revit element ID and converts it to IFC GUID format if requested.
    /// If no Revit element ID is found, it falls back to the IFC GUID.
    /// The unique ID is essential for associating issues with specific elements in the
    /// BIM model, as it allows for precise identification and tracking of those elements.
    /// </remarks>
    public string GetUniqueId(bool convertToShortIfcGuid = false)
    {
        if (this.modelItem is null || this.modelItem.InstanceGuid == Guid.Empty)
        {
            return null;
        }

        var revitElementId = this.FindRevitElementId();
        // The short-format flag overrides everything else. Otherwise RevitDecimal is used when a
        // Revit element ID was found, and Ifc36Normal when none was. The element ID is passed to
        // every Convert call either way.
        var elementIdFormat = convertToShortIfcGuid switch
        {
            true => ElementIdFormat.Ifc22Short,
            false => revitElementId != null ? ElementIdFormat.RevitDecimal : ElementIdFormat.Ifc36Normal
        };

        // Extraction values from most reliable sources to less ones
        var ifcGuid = this.GetIfcGuid();
        if (ifcGuid is not null)
        {
            return GuidConverter.Convert(ifcGuid, elementIdFormat, revitElementId);
        }

        // SVF specific
        if (svfRevitElementCategory is not null)
        {
            var svfRevitUniqueId = modelItem.PropertyCategories.FindCategoryByName("LcSvf_Element Properties")?
                .Properties.FindPropertyByName("revit_element_properties:UniqueId")?
                .GetValueAsString();

            // A found SVF UniqueId is returned unconverted, so the requested format does not apply
            // to it.
            return svfRevitUniqueId ?? GuidConverter.Convert(modelItem.InstanceGuid, elementIdFormat, revitElementId);
        }

        // Default.
        return GuidConverter.Convert(modelItem.InstanceGuid, elementIdFormat, revitElementId);
    }

    /// <summary>
    /// Retrieves the value of the "IfcGUID" property of the Revit element category, if available.
    /// </summary>
    /// <remarks>If the property is not found, the method returns <see langword="null"/>.</remarks>
    /// <returns>The value of the "IfcGUID" property as a string, or <see langword="null"/> if the property is not found.</returns>
    private string GetIfcGuid()
    {
        return this.revitElementCategory?.Properties?.FindPropertyByDisplayName("IfcGUID")?.GetValueAsString();
    }

    /// <summary>
    /// Retrieves the unique identifier of the Revit element associated with this instance.
    /// </summary>
    /// <remarks>The method first attempts to retrieve the unique identifier from the IFC tag, if
    /// available.  If unsuccessful, it then attempts to retrieve the identifier from the associated Revit element's
    /// properties, and finally from the SVF element properties. If no source provides a valid identifier, the method returns <see langword="null"/>.</remarks>
    /// <returns>The unique identifier of the Revit element as a string, or <see langword="null"/> if no valid identifier is
    /// found.</returns>
    private string FindRevitElementId()
    {
        // The first non-null source wins: IFC TAG, then Revit category, then SVF.
        return this.TryFromIfcTag() ?? TryFromRevitIfcMode() ?? TryFromSvfRevitElement();
    }

    /// <summary>
    /// Tries to extract Revit ElementId UniqueId from 'TAG' property from category 'LcIFCProperty' property.
    /// <para>It is the most reliable source</para>
    /// </summary>
    /// <returns>Decimal value of Revit UniqueId in string format or <see langword="null"/>.</returns>
    private string TryFromIfcTag()
    {
        if (ifcCategory is null)
        {
            return null;
        }

        // The property is matched by internal name pair ("IFCString", "TAG"), not by display name.
        var ifcTag = ifcCategory.Properties.FindPropertyByCombinedName(new("IFCString", "TAG"))?.GetValueAsString();

        if (!ValidateRevitElementId(ifcTag))
        {
            return null;
        }

        return ifcTag;
    }

    /// <summary>
    /// Tries to extract Revit ElementId UniqueId from properties of category 'LcRevitData_Element'.
    /// </summary>
    /// <returns>Decimal value of Revit UniqueId in string format or <see langword="null"/>.</returns>
    private string TryFromRevitIfcMode()
    {
        if (this.revitElementCategory?.Properties == null)
        {
            return null;
        }

        var revitId = this.revitElementCategory.Properties.FindPropertyByDisplayName("IfcTag")?.GetValueAsString();
        // "ID" followed by a parseable GUID is a Revit UniqueId, not a numeric element ID.
        // Substring(2) drops the "ID" prefix before the GUID check.
        if (revitId != null && revitId.StartsWith("ID") && IsValidSystemGuid(revitId.Substring(2)))
        {
            // It's Revit UniqueId. Not suitable for us.
            revitId = null;
        }

        if (ValidateRevitElementId(revitId))
        {
            return revitId;
        }

        // Looking inside property 'Id'.
        revitId = this.revitElementCategory.Properties.FindPropertyByCombinedName(new NamedConstant("LcRevitPropertyElementId", "Id"))?.GetValueAsString();
        if (ValidateRevitElementId(revitId))
        {
            return revitId;
        }

        // No more chance for this model
        return null;
    }

    /// <summary>
    /// Tries to extract Revit ElementId UniqueId from properties of category 'LcSvf_Element ID'.
    /// <para>It is the worst source. Used only for old Navisworks files.</para>
    /// </summary>
    /// <returns>Decimal value of Revit UniqueId in string format or <see langword="null"/>.</returns>
    private string TryFromSvfRevitElement()
    {
        // Unlike the other two sources, this value is not validated. It may be non-numeric or
        // non-positive.
        var revitUniqueId = this.svfRevitElementCategory?.Properties?
            .FindPropertyByName("LcRevitId:LcOaNat64AttributeValue")?.GetValueAsString();

        // Skip validation because SVF category is always from Revit
        return revitUniqueId;
    }

    /// <summary>
    /// Any format accepted by Guid.TryParse counts, with or without braces or hyphens.
    /// </summary>
    private static bool IsValidSystemGuid(string guid)
    {
        return Guid.TryParse(guid, out Guid _);
    }
}
