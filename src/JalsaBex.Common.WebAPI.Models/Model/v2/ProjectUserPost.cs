/*
 * Adds a user to a project. The body holds a required user id, a role sent as its enum name, and
 * team ids.
 */
using PriraTix.JalsaBex.Common.SharedTypes.Projects;
using JalsaBex.Common.WebAPI.Models.Common;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class ProjectUserPost
    {
        [Required]
        [Min(1)]
        public int UserId { get; set; }

        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public ProjectRole Role { get; set; }

        /// <summary>
        /// Team ids as plain integers, unlike the ProjectTeam objects in ProjectUserPermissions.
        /// </summary>
        public List<int> ProjectTeams { get; set; }
    }
}
