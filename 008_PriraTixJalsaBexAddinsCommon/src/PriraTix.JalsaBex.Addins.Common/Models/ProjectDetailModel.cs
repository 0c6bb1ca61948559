using JalsaBex.Common.WebAPI.Models.Model.v3.Project;

namespace PriraTix.JalsaBex.Addins.Common.Models;

/// <summary>
/// The details of the selected project.
/// </summary>
public class ProjectDetailModel
{
    public ProjectDetailModel(ProjectDetail projectDetail)
    {
        ProjectDetail = projectDetail;
    }

    public ProjectDetail ProjectDetail { get; }
}
