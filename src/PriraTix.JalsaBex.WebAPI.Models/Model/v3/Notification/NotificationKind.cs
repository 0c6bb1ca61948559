/*
 * Notification channels, which Json.NET serializes as the names "Email" or "Web".
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PriraTix.JalsaBex.WebAPI.Models.Model.v3.Notification
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum NotificationKind
    {
        Email,
        Web
    }
}
