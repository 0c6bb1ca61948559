/*
 * A region's location and its regional API URL, stored as given, unlike DataCenter.ApiUrl, which
 * is built from a host.
 */
using JalsaBex.Common.WebAPI.Models.Model.v2;
using JalsaBex.Common.WebAPI.Models.Model.v2.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace JalsaBex.Common.WebAPI.Models.Model.v3 {
    public class RegionSummary {
        public string Location { get; set; }
        public string ApiRegionalUrl { get; set; }
    }
}
