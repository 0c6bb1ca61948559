/*
 * A project member. It adds the user and an optional default filter template id to the role, teams
 * and reviewer flag of ProjectUserPermissions.
 */
using PriraTix.JalsaBex.Common.SharedTypes.Projects;
using Newtonsoft.Json;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class ProjectUser : ProjectUserPermissions
    {
        public UserSummary User { get; set; }

        public int? DefaultFilterTemplateId { get; set; }
    }
}
