using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace JalsaBex.Common.WebAPI.Models.Model.v3.Notification
{
    /// <summary>
    /// Notification kind.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum NotificationKind
    {
        /// <summary>
        /// Email notification.
        /// </summary>
        Email,

        /// <summary>
        /// Web notification.
        /// </summary>
        Web
    }
}
