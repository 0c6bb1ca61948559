/*
 * Extends the project detail with the calling user's permissions on that project.
 */
namespace JalsaBex.Common.WebAPI.Models.Model.v3.Project
{
    public class ProjectDetailWithRequestingUserPermissions : ProjectDetail
    {
        public v2.ProjectUserPermissions RequestingUserPermissions { get; set; }
    }
}
