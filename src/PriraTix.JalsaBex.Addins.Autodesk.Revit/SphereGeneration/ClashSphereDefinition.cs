using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.SphereGeneration;

/// <summary>
/// A clash sphere to show: where (meters) and under which key (the id of the viewpoint whose pinpoint it shows).
/// </summary>
public class ClashSphereDefinition
{
    public ClashSphereDefinition(string key, Point3D position)
    {
        Key = key;
        Position = position;
    }

    public string Key { get; }

    public Point3D Position { get; }

    /// <summary>
    /// Clashes with no position, or an empty one, get no sphere. The result is a list, so
    /// enumerating it again does not query the issue again.
    /// </summary>
    public static IEnumerable<ClashSphereDefinition> CreateFromIssue(IssueViewModel issueViewModel) =>
        issueViewModel.GetAllAvailableClashes()
            .Where(clash => clash.Position is { IsEmpty: false })
            .Select(clash => new ClashSphereDefinition(clash.UniqueId, clash.Position))
            .ToList();
}
