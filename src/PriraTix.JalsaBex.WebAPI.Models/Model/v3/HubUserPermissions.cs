/*
 * Carries a user's role in a hub, and StringEnumConverter serializes that role by name rather than
 * by number.
 */
using PriraTix.JalsaBex.Common.SharedTypes.Hubs;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PriraTix.JalsaBex.WebAPI.Models.Model.v3
{
    public class HubUserPermissions
    {
        [JsonConverter(typeof(StringEnumConverter))]
        public HubRole Role { get; set; }
    }
}
