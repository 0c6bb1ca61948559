using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace JalsaBex.Common.WebAPI.Models.Model.v3.Project 
{
    /// <summary>
    /// JSON names are set explicitly in camelCase. Id is a string here, while
    /// ProjectMigrationDetail.Id is an int. CreatedDate is non-nullable, so a missing value reads
    /// DateTime.MinValue.
    /// </summary>
    public class ProjectMigrationCreationInput
    {
        /// <summary>
        /// Migration ID.
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// Migration name.
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Migration reference number.
        /// </summary>
        [JsonProperty("number")]
        public string Number { get; set; }

        /// <summary>
        /// Migration image file name.
        /// </summary>
        [JsonProperty("imageBase64")]
        public string ImageBase64 { get; set; }

        /// <summary>
        /// Creation date of the migration.
        /// </summary>
        [JsonProperty("createdDate")]
        public DateTime CreatedDate { get; set; }

        /// <summary>
        /// Initial status of the migration.
        /// </summary>
        [JsonProperty("status")]
        public string Status { get; set; }

        /// <summary>
        /// Initial status of the migration custom label.
        /// </summary>
        [JsonProperty("statusLabel")]
        public string StatusLabel { get; set; }
    }
}
