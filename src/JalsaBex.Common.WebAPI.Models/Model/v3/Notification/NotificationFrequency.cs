using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace JalsaBex.Common.WebAPI.Models.Model.v3.Notification
{
    /// <summary>
    /// Frequency of a notification digest.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum NotificationFrequency
    {
        /// <summary>
        /// Immediately.
        /// </summary>
        Immediately,

        /// <summary>
        /// Daily.
        /// </summary>
        Daily,

        /// <summary>
        /// Weekly.
        /// </summary>
        Weekly,

        /// <summary>
        /// Never.
        /// </summary>
        Never
    }
}
