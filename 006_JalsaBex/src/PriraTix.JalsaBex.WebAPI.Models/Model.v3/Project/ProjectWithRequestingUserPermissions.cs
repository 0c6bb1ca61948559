namespace PriraTix.JalsaBex.WebAPI.Models.Model.v3
{
    public class ProjectDetailWithRequestingUserPermissions : ProjectDetail
    {
        public v2.ProjectUserPermissions RequestingUserPermissions { get; set; }
    }
}
