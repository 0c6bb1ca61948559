/*
 * Subscription terms of a hub: package, modules, plan start and end dates, and project, storage
 * and user limits, each mapped to an explicit JSON key.
 */
using System;
using Newtonsoft.Json;

namespace JalsaBex.Common.WebAPI.Models.Model.v3.SalesForce {
    public class HubSubscriptionInformation {

        [JsonProperty("package")]
        public string Package { get; set; }

        [JsonProperty("modules")]
        public string Modules { get; set; }

        /// <summary>
        /// Mapped to PlanEndDate rather than SubscriptionEndDate, and in PascalCase unlike the
        /// other keys; PlanStartDate below follows the same pattern.
        /// </summary>
        [JsonProperty("PlanEndDate")]
        public DateTime SubscriptionEndDate { get; set; }

        [JsonProperty("PlanStartDate")]
        public DateTime SubscriptionStartDate { get; set; }

        [JsonProperty("projectLimit")]
        public int ProjectLimit { get; set; }

        [JsonProperty("storageLimit")]
        public int StorageLimit { get; set; }

        [JsonProperty("userLimit")]
        public int UserLimit { get; set; }
    }
}
