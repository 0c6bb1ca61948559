/*
 * Lists the kinds of change a changeset records, covering issues, comments, attachments and
 * viewpoints; values are implicit from zero, so reordering shifts later numbers.
 */
namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
	public enum ChangeType
	{
		ArchiveIssue,
		ArchiveComment,
		CreateIssue,
		AddComment,
		AddAttachment,
		ExportIssue,
		MergeIssueFrom,
		MergeIssueTo,
		UpdateIssue,
		ImportIssue,
		RestoreIssue,
		DeleteAttachment,
		DeleteIssue,
		UpdateIssueViewpoint,
		CreateIssueViewpoint,
		DeleteIssueViewpoint,
		MoveIssueViewpoint,
		MoveComment,
		UpdateAttachment
	}
}
