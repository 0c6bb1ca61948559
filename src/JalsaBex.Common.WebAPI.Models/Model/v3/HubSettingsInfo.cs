/*
 * Flags about a hub for the caller: API key present, organization link, and hub ownership.
 */
using JalsaBex.Common.WebAPI.Models.Model.v2.Common;
using Newtonsoft.Json;

namespace JalsaBex.Common.WebAPI.Models.Model.v3 {
    public class HubSettingsInfo {
        public bool HasApiKey { get; set; }
        public bool IsLinkedToOrganization { get; set; }
        public bool IsHubOwner { get; set; }
    }
}
