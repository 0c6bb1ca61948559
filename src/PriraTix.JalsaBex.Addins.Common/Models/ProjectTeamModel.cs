using PriraTix.JalsaBex.Addins.Common.Interfaces;
using JalsaBex.Common.WebAPI.Models.Model.v2;

namespace PriraTix.JalsaBex.Addins.Common.Models;

/// <summary>
/// A project team as the panel lists and notifies it.
/// </summary>
public class ProjectTeamModel : INotifiableEntity
{
    private readonly ProjectTeam team;

    public ProjectTeamModel(ProjectTeam team)
    {
        this.team = team;
    }

    public int? Id => team.Id;

    /// <summary>
    /// Teams have only a name, so display, full and search names are all that name.
    /// </summary>
    public string DisplayName => team.Name;

    public string FullName => team.Name;

    public string SearchName => team.Name;
}
