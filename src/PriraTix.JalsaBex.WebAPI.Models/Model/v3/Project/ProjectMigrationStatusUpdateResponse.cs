/*
 * Returns the migration status string after an update, under the key migrationStatus.
 */
using Newtonsoft.Json;

namespace PriraTix.JalsaBex.WebAPI.Models.Model.v3.Project
{
    public class ProjectMigrationStatusUpdateResponse
    {
        [JsonProperty("migrationStatus")]
        public string MigrationStatus { get; set; }
    }
}
