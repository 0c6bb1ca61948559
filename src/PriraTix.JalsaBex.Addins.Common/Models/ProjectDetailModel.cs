using JalsaBex.Common.WebAPI.Models.Model.v3.Project;

namespace PriraTix.JalsaBex.Addins.Common.Models;

/// <summary>
/// The details of the selected project.
/// </summary>
public class ProjectDetailModel
{
    public ProjectDetailModel(ProjectDetail projectDetail)
    {
        // projectDetail may be null; CanUserCloseIssues is then false.
        ProjectDetail = projectDetail;
    }

    public ProjectDetail ProjectDetail { get; }

    /// <summary>Whether issues of the project can be closed: the project has a status that closes them.</summary>
    public bool CanUserCloseIssues => ProjectDetail?.ProjectSettings?.ClosedProjectIssueStatusId != null;
}
