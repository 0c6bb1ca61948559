/*
 * Reports how many IFC files need reprocessing and the current site origin mode. Required.Always
 * makes deserialization throw if either key is missing.
 */
using System.ComponentModel.DataAnnotations;

using PriraTix.JalsaBex.Common.SharedTypes;

using Newtonsoft.Json;

namespace JalsaBex.Common.WebAPI.Models.Model.v3.Project
{
    public class IfcReprocessingDetails
    {
        [JsonProperty(Required = Required.Always)]
        public int NumberOfFilesToReprocess { get; set; }

        [JsonProperty(Required = Required.Always)]
        public SiteOriginMode CurrentSiteOriginMode { get; set; }
    }
}
