/*
 * Request that updates a project's migration status text and report URL, both mapped to camelCase
 * JSON keys.
 */
using Newtonsoft.Json;

namespace PriraTix.JalsaBex.WebAPI.Models.Model.v3.Project
{
    public class ProjectMigrationStatusInput
    {
        [JsonProperty("migrationStatus")]
        public string MigrationStatus { get; set; }
        [JsonProperty("reportUrl")]
        public string ReportUrl { get; set; }
    }
}
