namespace JalsaBex.Common.WebAPI.Models.Model.v3.Notification {

    /// <summary>
    /// Represent user notification preferences
    /// </summary>
    public class UserNotificationPreferences {

        /// <summary>
        /// Id of the User.
        /// </summary>
        /// <example>1</example>
        public int UserId { get; set; }

        /// <summary>
        /// Notification preferences when user is assigned to project.
        /// </summary>
        public NotificationPreference AssignedToProject { get; set; }

        /// <summary>
        /// Notification preferences when user is assigned to issue.
        /// </summary>
        public NotificationPreference AssignedToIssue { get; set; }

        /// <summary>
        /// Notification preferences when user is added to watchers list.
        /// </summary>
        public NotificationPreference AddedToNotificationList { get; set; }

        /// <summary>
        /// Issue updated.
        /// </summary>
        public TargetedNotificationPreference IssueUpdated { get; set; }

        /// <summary>
        /// Attachment added to an issue.
        /// </summary>
        public TargetedNotificationPreference AttachmentAddedToIssue { get; set; }

        /// <summary>
        /// Comment added to an issue.
        /// </summary>
        public TargetedNotificationPreference CommentAddedToIssue { get; set; }

        /// <summary>
        /// Due date notification preferences.
        /// </summary>
        public TargetedDueDateNotificationPreference DueDateNotification { get; set; }
    }
}
