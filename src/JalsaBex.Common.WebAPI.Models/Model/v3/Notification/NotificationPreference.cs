using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace JalsaBex.Common.WebAPI.Models.Model.v3.Notification {
    /// <summary>
    /// Represent a user notification preferences. 
    /// Possible values:
    ///   - -1: Do not notify me (Do not notify me in web app and email)
    ///   -        0: Immediately (Notify me immediately in web app and email)
    ///   -        1: Daily (Notify me in web app and email daily summary)
    ///   -        2: Weekly (Notify me in web app and email weekly summary)
    /// </summary>
    public class NotificationPreference {
        /// <summary>
        /// Kind and Frequency form one preference; an absent one reads the enum's zero value, and
        /// the class summary lists the Frequency values.
        /// </summary>
        public NotificationKind Kind { get; set; }

        public NotificationFrequency Frequency { get; set; }
    }
}
