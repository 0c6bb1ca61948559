using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace JalsaBex.Common.WebAPI.Models.Model.v3.Notification {
    /// <summary>
    /// Represent a user notification targeted to give case 
    /// </summary>
    public class TargetedNotificationPreference {
        /// <summary>
        /// The same three cases as the due-date variant, each holding a kind and a frequency.
        /// </summary>
        public NotificationPreference WhenAuthor { get; set; }
        public NotificationPreference WhenAssigned { get; set; }
        public NotificationPreference WhenInNotifyList { get; set; }
    }
}
