using System.Collections.ObjectModel;
using PriraTix.JalsaBex.Common.SharedTypes.Projects;
using JalsaBex.Common.WebAPI.Models.Model.v2;

namespace PriraTix.JalsaBex.Addins.Common.Models;

/// <summary>
/// A custom attribute of the project with the values an issue can take.
/// </summary>
public class ProjectAttributeDetailModel
{
    public ProjectAttributeDetailModel(ProjectAttributeDetail attribute)
    {
        Id = attribute.Id;
        Name = attribute.Name;
        Type = attribute.Type;
        // A null value list becomes an empty collection, so bindings always get a collection. The
        // source order is kept.
        ProjectCustomAttributeValues = new ObservableCollection<ProjectAttributeValueModel>(
            (attribute.ProjectCustomAttributeValues ?? new List<ProjectAttributeValue>()).Select(v => new ProjectAttributeValueModel(v)));
    }

    public int Id { get; }

    public string Name { get; }

    public ProjectAttributeType Type { get; }

    public ObservableCollection<ProjectAttributeValueModel> ProjectCustomAttributeValues { get; }
}

/// <summary>
/// A predefined value of a project custom attribute.
/// </summary>
public class ProjectAttributeValueModel
{
    /// <summary>
    /// value must not be null.
    /// </summary>
    public ProjectAttributeValueModel(ProjectAttributeValue value)
    {
        Id = value.Id;
        Name = value.Name;
        Color = value.Color;
    }

    public int Id { get; }

    public string Name { get; }

    public string Color { get; }
}
