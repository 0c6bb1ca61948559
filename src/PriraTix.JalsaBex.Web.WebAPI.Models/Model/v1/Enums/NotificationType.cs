/*
 * Notification events, each with an explicit number. Zero is AssignToIssue, the default. No member
 * has the value 17 because the list jumps from BcfImportError = 16 to 18, so a stored 17 maps to
 * no name.
 */
namespace PriraTix.JalsaBex.Web.WebAPI.Models.Model.v1.Enums
{
    public enum NotificationType
    {
        AssignToIssue = 0,
        AssignToProject = 1,
        IssueUpdated = 2,
        CommentAddedToIssue = 3,
        AttachmentAddedToIssue = 4,
        UserLeaveProject = 5,
        FileProcessingCompleted = 6,
        UserLeaveHub = 7,
        AddedToNotificationList = 8,
        RemovedFromNotificationList = 9,
        UnassignToIssue = 10,
        IssueDueDate = 11,
        RemovedFromProject = 12,
        BcfImportSuccess = 13,
        BcfExportSuccess = 14,
        BcfExportError = 15,
        BcfImportError = 16,
        BcfImportBCF10UnsupportedVersion = 18
    }
}
