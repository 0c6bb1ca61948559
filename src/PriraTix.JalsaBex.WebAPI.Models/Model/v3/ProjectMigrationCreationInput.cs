/*
 * Request to create a project from migrated data, with each property bound to a camelCase JSON
 * key.
 */
using System;
using Newtonsoft.Json;

namespace PriraTix.JalsaBex.WebAPI.Models.Model.v3
{
    public class ProjectMigrationCreationInput
    {
        /// <summary>
        /// The source id is a string here, unlike the integer id of ProjectMigrationDetail.
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("number")]
        public string Number { get; set; }
        /// <summary>
        /// The project image travels inline as a Base64 string.
        /// </summary>
        [JsonProperty("imageBase64")]
        public string ImageBase64 { get; set; }
        /// <summary>
        /// The type is not nullable, so a missing createdDate deserializes to DateTime.MinValue.
        /// </summary>
        [JsonProperty("createdDate")]
        public DateTime CreatedDate { get; set; }
        [JsonProperty("status")]
        public string Status { get; set; }
        [JsonProperty("statusLabel")]
        public string StatusLabel { get; set; }
    }
}
