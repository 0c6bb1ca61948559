/*
 * Record of a newly created project with explicit camelCase JSON names. It embeds the hub's
 * identity and the author's summary next to their plain ids.
 */
using System;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using Newtonsoft.Json;

namespace JalsaBex.Common.WebAPI.Models.Model.v3.SalesForce {

    public class ProjectCreated    {
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("uniqueId")]
        public string UniqueId { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("projectStatus")]
        public string ProjectStatus { get; set; }
        /// <summary>
        /// CreationDate is required as a non-nullable DateTime, while StartDate and EndDate below
        /// are nullable and may be absent.
        /// </summary>
        [JsonProperty("creationDate")]
        public DateTime CreationDate { get; set; }
        [JsonProperty("startDate")]
        public DateTime? StartDate { get; set; }
        [JsonProperty("endDate")]
        public DateTime? EndDate { get; set; }
        /// <summary>
        /// Kept separately from Hub.HubGuid; neither value is filled in from the other here.
        /// </summary>
        [JsonProperty("hubGuid")]
        public string HubGuid { get; set; }
        [JsonProperty("hub")]
        public GeneralHubInformation Hub { get; set; }
        /// <summary>
        /// A string id, while Author below holds the full UserSummary object.
        /// </summary>
        [JsonProperty("authorId")]
        public string AuthorId { get; set; }
        [JsonProperty("author")]
        public UserSummary Author { get; set; }
    }
}
