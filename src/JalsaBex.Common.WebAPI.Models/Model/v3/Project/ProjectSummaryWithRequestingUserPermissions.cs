/*
 * Adds the calling user's project permissions to a v2 project summary.
 */
namespace JalsaBex.Common.WebAPI.Models.Model.v3.Project
{
    public class ProjectSummaryWithRequestingUserPermissions : v2.ProjectSummary
    {
        public v2.ProjectUserPermissions RequestingUserPermissions { get; set; }
    }
}
