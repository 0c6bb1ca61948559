using Newtonsoft.Json;

namespace JalsaBex.Common.WebAPI.Models.Model.v3.Project {
    /// <summary>
    /// Detailed info about the a project migration status.
    /// </summary>
    public class ProjectMigrationStatusUpdateResponse {
        /// <summary>
        /// New status of the migration.
        /// </summary>
        [JsonProperty("migrationStatus")]
        public string MigrationStatus { get; set; }
    }
}
