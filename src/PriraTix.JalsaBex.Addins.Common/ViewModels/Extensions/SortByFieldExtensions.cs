/*
 * Translates a sort field into the project system attribute that carries its name. Each of the
 * seven listed fields maps one to one onto the attribute of the same name. Every other field
 * yields null, so callers must treat null as a sort field with no project attribute behind it.
 */
using PriraTix.JalsaBex.Common.SharedTypes.Projects;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels.Extensions;

public static class SortByFieldExtensions
{
    /// <summary>The system attribute a sort field shows, for the fields a project can rename.</summary>
    public static ProjectSystemAttributeType? ToProjectSystemAttributeType(this SortByField field) => field switch
    {
        SortByField.Priority => ProjectSystemAttributeType.Priority,
        SortByField.Status => ProjectSystemAttributeType.Status,
        SortByField.Type => ProjectSystemAttributeType.Type,
        SortByField.DueDate => ProjectSystemAttributeType.DueDate,
        SortByField.Zone => ProjectSystemAttributeType.Zone,
        SortByField.Phase => ProjectSystemAttributeType.Phase,
        SortByField.AssignedTo => ProjectSystemAttributeType.AssignedTo,
        _ => null
    };
}
