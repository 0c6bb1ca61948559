using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace JalsaBex.Common.WebAPI.Models.Model.v3.Notification {
    /// <summary>
    /// Represent a user notification preferences for due date. 
    /// </summary>
    public class DueDateNotificationPreference {
        /// <summary>
        /// Web and email are set separately; null means no value for that channel.
        /// </summary>
        public int? DaysBeforeForWeb { get; set; }
        public int? DaysBeforeForEmail { get; set; }
    }
}
