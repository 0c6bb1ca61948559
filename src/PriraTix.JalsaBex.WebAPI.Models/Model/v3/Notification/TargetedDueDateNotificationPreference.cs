/*
 * Due-date reminder settings split by the user's role on the issue: author, assignee or member of
 * the notify list.
 */
namespace PriraTix.JalsaBex.WebAPI.Models.Model.v3.Notification
{
    public class TargetedDueDateNotificationPreference
    {
        public DueDateNotificationPreference WhenAuthor { get; set; }
        public DueDateNotificationPreference WhenAssigned { get; set; }
        public DueDateNotificationPreference WhenInNotifyList { get; set; }
    }
}
