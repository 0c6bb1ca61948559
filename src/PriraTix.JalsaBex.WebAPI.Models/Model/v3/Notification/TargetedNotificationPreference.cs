/*
 * Uses the same three-way split by issue role as the due-date variant, but holds kind and
 * frequency preferences.
 */
namespace PriraTix.JalsaBex.WebAPI.Models.Model.v3.Notification
{
    public class TargetedNotificationPreference
    {
        public NotificationPreference WhenAuthor { get; set; }
        public NotificationPreference WhenAssigned { get; set; }
        public NotificationPreference WhenInNotifyList { get; set; }
    }
}
