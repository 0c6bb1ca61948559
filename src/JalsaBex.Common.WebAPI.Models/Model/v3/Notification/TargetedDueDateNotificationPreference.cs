using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace JalsaBex.Common.WebAPI.Models.Model.v3.Notification {
    /// <summary>
    /// Represent a user notification targeted to give case 
    /// </summary>
    public class TargetedDueDateNotificationPreference {
        /// <summary>
        /// One due-date setting for each case; each case is independent and may be null when not
        /// supplied.
        /// </summary>
        public DueDateNotificationPreference WhenAuthor { get; set; }
        public DueDateNotificationPreference WhenAssigned { get; set; }
        public DueDateNotificationPreference WhenInNotifyList { get; set; }
    }
}
