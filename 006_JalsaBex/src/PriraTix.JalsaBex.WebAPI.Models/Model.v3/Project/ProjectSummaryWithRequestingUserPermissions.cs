namespace PriraTix.JalsaBex.WebAPI.Models.Model.v3
{
    public class ProjectSummaryWithRequestingUserPermissions : v2.ProjectSummary
    {
        public v2.ProjectUserPermissions RequestingUserPermissions { get; set; }
    }
}
