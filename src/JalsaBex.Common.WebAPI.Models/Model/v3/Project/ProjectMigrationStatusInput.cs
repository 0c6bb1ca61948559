using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace JalsaBex.Common.WebAPI.Models.Model.v3.Project 
{
    /// <summary>
    /// Status is free text, so nothing here limits it to known values; ReportUrl may be null.
    /// </summary>
    public class ProjectMigrationStatusInput
    {
        /// <summary>
        /// ProjectMigration new status.
        /// </summary>
        [JsonProperty("migrationStatus")]
        public string MigrationStatus { get; set; }

        /// <summary>
        /// URL of the technical migration report.
        /// </summary>
        [JsonProperty("reportUrl")]
        public string ReportUrl { get; set; }
    }
}
