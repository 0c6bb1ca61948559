/*
 * Hub usage counters: internal, external, invited and inactive users, plus project and issue
 * counts, each with an explicit camelCase JSON name.
 */
using JalsaBex.Common.WebAPI.Models.Model.v2;
using Newtonsoft.Json;

namespace JalsaBex.Common.WebAPI.Models.Model.v3.SalesForce {
    public class SalesForceInformation {

        [JsonProperty("internalUsers")]
        public int InternalUsers { get; set; }

        [JsonProperty("externalUsers")]
        public int ExternalUsers { get; set; }

        [JsonProperty("invitedUsers")]
        public int InvitedUsers { get; set; }

        /// <summary>
        /// Any counter missing from incoming JSON stays 0, because these are non-nullable ints.
        /// </summary>
        [JsonProperty("numberOfInactiveUsers")]
        public int NumberOfInactiveUsers { get; set; }

        [JsonProperty("projectCount")]
        public int ProjectCount { get; set; }

        [JsonProperty("numberOfIssues")]
        public int NumberOfIssues { get; set; }
    }
}
