/*
 * Hub details extended with the requesting user's permissions, whose role is written to JSON as
 * its enum name.
 */
using PriraTix.JalsaBex.Common.SharedTypes.Hubs;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

// ReSharper disable once CheckNamespace
namespace JalsaBex.Common.WebAPI.Models.Model.v3 {
    public class HubDetailWithUserPermissions : HubDetail {
        public HubUserPermissions RequestingUserPermissions { get; set; }
    }
}
