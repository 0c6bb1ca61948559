/*
 * Kinds of change made to issues, comments and attachments. Every member has an explicit number,
 * and zero is ArchiveIssue, so an unset field of this type reads as ArchiveIssue.
 */
namespace PriraTix.JalsaBex.Web.WebAPI.Models.Model.v1.Enums
{
    public enum ChangeType
    {
        ArchiveIssue = 0,
        ArchiveComment = 1,
        CreateIssue = 2,
        AddComment = 3,
        AddAttachment = 4,
        ExportIssue = 5,
        MergeIssueFrom = 6,
        MergeIssueTo = 7,
        UpdateIssue = 8,
        ImportIssue = 9,
        RestoreIssue = 10,
        DeleteAttachment = 11,
        DeleteIssue = 12
    }
}
