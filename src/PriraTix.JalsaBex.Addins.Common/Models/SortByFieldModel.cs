using PriraTix.JalsaBex.Data.ExternalServiceObjects;

namespace PriraTix.JalsaBex.Addins.Common.Models;

/// <summary>
/// A field the issue list can be sorted by: a system field, or a custom attribute of the project.
/// </summary>
public class SortByFieldModel
{
    /// <summary>
    /// The three values are fixed here. Only CustomAttributeName can change afterwards.
    /// </summary>
    public SortByFieldModel(string attributeName, SortByField sortByFieldValue, int customAttributeId)
    {
        AttributeName = attributeName;
        SortByFieldValue = sortByFieldValue;
        CustomAttributeId = customAttributeId;
    }

    public string AttributeName { get; }

    public SortByField SortByFieldValue { get; }

    public int CustomAttributeId { get; }

    /// <summary>The name the project gives to the field, when it renames it.</summary>
    public string CustomAttributeName { get; set; }
}
