/*
 * Collects one user's notification settings: single preferences for being assigned to a project or
 * an issue and for being added to a notify list, role-targeted ones for issue updates, attachments
 * and comments, and role-targeted due-date reminders.
 */
using PriraTix.JalsaBex.Common.SharedTypes.Users;

namespace PriraTix.JalsaBex.WebAPI.Models.Model.v3.Notification
{
    public class UserNotificationPreferences
    {
        public int UserId { get; set; }
        public NotificationPreference AssignedToProject { get; set; }
        public NotificationPreference AssignedToIssue { get; set; }
        public NotificationPreference AddedToNotificationList { get; set; }
        public TargetedNotificationPreference IssueUpdated { get; set; }
        public TargetedNotificationPreference AttachmentAddedToIssue { get; set; }
        public TargetedNotificationPreference CommentAddedToIssue { get; set; }
        public TargetedDueDateNotificationPreference DueDateNotification { get; set; }
    }
}
