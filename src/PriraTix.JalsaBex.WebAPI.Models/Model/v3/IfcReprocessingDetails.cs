/*
 * Reports how many files need reprocessing and the current site origin mode.
 */
using PriraTix.JalsaBex.Common.SharedTypes;
using Newtonsoft.Json;

namespace PriraTix.JalsaBex.WebAPI.Models.Model.v3
{
    public class IfcReprocessingDetails
    {
        /// <summary>
        /// Required.Always makes deserialization throw when either property is missing from the
        /// JSON.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public int NumberOfFilesToReprocess { get; set; }

        [JsonProperty(Required = Required.Always)]
        public SiteOriginMode CurrentSiteOriginMode { get; set; }
    }
}
