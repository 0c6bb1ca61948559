/*
 * Numbers the kinds of notification. Every member has an explicit value, so reordering or
 * inserting declarations changes no existing value, and a new member needs an unused number.
 * Values cover 0 to 30 with 23 unassigned.
 */
namespace PriraTix.JalsaBex.Common.SharedTypes.Notifications
{
    /// <summary>
    ///     Enumeration representing notification types.
    /// </summary>
    public enum NotificationType
    {
        AssignedToIssue = 0,
        UserAssignedToProject = 1,
        IssueUpdated = 2,
        CommentAddedToIssue = 3,
        AttachmentAddedToIssue = 4,
        UserLeftProject = 5,
        FileProcessingCompleted = 6,
        UserLeftHub = 7,
        AddedToNotificationList = 8,
        RemovedFromNotificationList = 9,
        UnassignedFromIssue = 10,
        IssueDueDateReached = 11,
        UserRemovedFromProject = 12,
        BcfImportSucceeded = 13,
        BcfExportSucceeded = 14,
        BcfExportFailed = 15,
        BcfImportFailed = 16,
        BcfImportPartiallySucceeded = 17,
        BcfImportBCF10UnsupportedVersion = 18,
        AutomatedReportGenerated = 19,
        AutomatedReportFailed = 20,
        AutomatedReportTooManyIssues = 21,
        BcfExportPartiallySucceeded = 22,
        /// <summary>
        /// No member is 23, so casting 23 to this type gives a value that Enum.IsDefined reports as
        /// undefined.
        /// </summary>
        UserMentionedInComment = 24,
        ClashesToIssuesSucceeded = 25,
        ClashesToIssuesFailed = 26,
        IssueExportSucceeded = 27,
        IssueExportFailed = 28,
        IssueExportPartiallySucceeded = 29,
        ProjectCompletion = 30,
    }
}
