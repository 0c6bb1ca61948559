/*
 * Hub identity record: numeric id, GUID, hash id, name and data center id. JsonProperty gives each
 * property an explicit camelCase JSON name.
 */
using Newtonsoft.Json;

namespace JalsaBex.Common.WebAPI.Models.Model.v3.SalesForce {

    public class GeneralHubInformation {
        [JsonProperty("hubId")]
        public int HubId { get; set; }

        [JsonProperty("hubGuid")]
        public string HubGuid { get; set; }

        [JsonProperty("hubHashId")]
        public string HubHashId { get; set; }

        [JsonProperty("hubName")]
        public string HubName { get; set; }

        [JsonProperty("dataCenterId")]
        public int DataCenterId { get; set; }
    }
}
