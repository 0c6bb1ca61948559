using System.ComponentModel;

namespace JalsaBex.Common.WebAPI.Models.Model.v2.Enums
{
    /// <summary>
    /// Change Type Enum.
    /// </summary>
    public enum ChangeType
    {
        /// <summary>
        /// ArchiveIssue type.
        /// </summary>
        [Description("HistoryArchiveIssue")]
        ArchiveIssue = 0,

        /// <summary>
        /// Archive Comment type.
        /// </summary>
        [Description("HistoryRemovedComment")]
        ArchiveComment = 1,

        /// <summary>
        /// Create Issue type.
        /// </summary>
        [Description("HistoryCreateIssue")]
        CreateIssue = 2,

        /// <summary>
        /// AddComment type.
        /// </summary>
        [Description("HistoryAddComment")]
        AddComment = 3,

        /// <summary>
        /// AddAttachment type.
        /// </summary>>
        [Description("HistoryAddAttachment")]
        AddAttachment = 4,

        /// <summary>
        /// ExportIssue type.
        /// </summary>
        [Description("HistoryExportIssue")]
        ExportIssue = 5,

        /// <summary>
        /// MergeIssueFrom type.
        /// </summary>
        [Description("HistoryMergeIssue")]
        MergeIssueFrom = 6,

        /// <summary>
        /// MergeIssueTo type.
        /// </summary>
        [Description("HistoryMergeIssue")]
        MergeIssueTo = 7,

        /// <summary>
        /// Update type.
        /// </summary>
        [Description("HistoryUpdateIssue")]
        UpdateIssue = 8,

        /// <summary>
        /// Import type.
        /// </summary>
        [Description("HistoryImportIssue")]
        ImportIssue = 9,

        /// <summary>
        /// RestoreIssue type.
        /// </summary>
        [Description("HistoryRestoreIssue")]
        RestoreIssue = 10,

        /// <summary>
        /// DeleteAttachment type.
        /// </summary>
        [Description("HistoryDeleteAttachment")]
        DeleteAttachment = 11,

        /// <summary>
        /// Create DeleteIssue type.
        /// </summary>
        [Description("HistoryDeleteIssue")]
        DeleteIssue = 12,

        /// <summary>
        /// UpdateViewpoint type.
        /// </summary>
        [Description("HistoryUpdateViewpoint")]
        UpdateIssueViewpoint = 13,

        /// <summary>
        /// CreateViewpoint type.
        /// </summary>
        [Description("HistoryAddViewpoint")]
        CreateIssueViewpoint = 14,

        /// <summary>
        /// DeleteIssueViewpoint type.
        /// </summary>
        [Description("HistoryDeleteIssueViewpoint")]
        DeleteIssueViewpoint = 15,

        /// <summary>
        /// MoveViewpoint type.
        /// </summary>
        [Description("HistoryMoveViewpoint")]
        MoveIssueViewpoint = 16,

        /// <summary>
        /// MoveComment type.
        /// </summary>
        [Description("HistoryMoveComment")]
        MoveComment = 17,

        /// <summary>
        /// UpdateAttachment type.
        /// </summary>
        [Description("HistoryUpdateAttachment")]
        UpdateAttachment = 18,

        /// <summary>
        /// CreateProcoreRFI type.
        /// </summary>
        [Description("HistoryCreateProcoreRFI")]
        CreateProcoreRfi = 19,

        /// <summary>
        /// RemoveProcoreRFI type.
        /// </summary>
        [Description("HistoryRemoveProcoreRFI")]
        RemoveProcoreRfi = 20,

        /// <summary>
        /// ArchiveAttachment type.
        /// </summary>
        [Description("HistoryArchiveAttachment")]
        ArchiveAttachment = 21,

        /// <summary>
        /// Project issues project cmpletion type.
        /// </summary>
        [Description("HistoryProjectCompletion")]
        ProjectCompletion = 22,
        /// <summary>
        /// The members below are aliases that share the value of an earlier member. Enum.ToString
        /// and Enum.GetName may therefore return either name for that value, which is why each
        /// alias repeats the Description of its member: a lookup by field name gives the same text
        /// either way.
        /// </summary>
        [Description("HistoryRemovedComment")]
        Comment = ArchiveComment,
        [Description("HistoryAddComment")]
        CommentCreate = AddComment,
        [Description("HistoryAddAttachment")]
        Attachment = AddAttachment,
        /// <summary>
        /// MergeIssueFrom and MergeIssueTo already share one description, so this alias, equal to
        /// MergeIssueFrom, uses that text too.
        /// </summary>
        [Description("HistoryMergeIssue")]
        Merge = MergeIssueFrom,
        /// <summary>
        /// Title equals UpdateIssue (8), not a separate title change.
        /// </summary>
        [Description("HistoryUpdateIssue")]
        Title = UpdateIssue
    }
}
