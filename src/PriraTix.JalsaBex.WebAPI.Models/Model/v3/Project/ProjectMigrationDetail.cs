/*
 * Carries a migrated project's integer id under the lowercase JSON key id.
 */
using Newtonsoft.Json;

namespace PriraTix.JalsaBex.WebAPI.Models.Model.v3.Project
{
    public class ProjectMigrationDetail
    {
        [JsonProperty("id")]
        public int Id { get; set; }
    }
}
