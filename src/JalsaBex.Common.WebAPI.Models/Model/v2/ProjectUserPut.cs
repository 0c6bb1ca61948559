/*
 * Changes a member's role and team ids; unlike ProjectUserPost, the body does not carry the user
 * id.
 */
using PriraTix.JalsaBex.Common.SharedTypes.Projects;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class ProjectUserPut
    {
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public ProjectRole Role { get; set; }

        public List<int> ProjectTeams { get; set; }
    }
}
