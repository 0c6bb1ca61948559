/*
 * Groups capability identifiers as string constants under Issue and Viewer, so permission checks
 * compare against one shared spelling instead of repeating literals.
 */
namespace PriraTix.JalsaBex.Addins.Common.Models;

public static class Capabilities
{
    public static class Issue
    {
        /// <summary>
        /// Each value is the lowercase snake_case form of its constant name, and changing a value
        /// changes what every comparison against that constant matches.
        /// </summary>
        public const string CAN_VIEW_ISSUE = "can_view_issue";
        public const string CAN_CREATE_ISSUE = "can_create_issue";
        public const string CAN_EDIT_ISSUE = "can_edit_issue";
        public const string CAN_MERGE_ISSUE = "can_merge_issue";
        public const string CAN_ARCHIVE_ISSUE = "can_archive_issue";
        public const string CAN_RESTORE_ISSUE = "can_restore_issue";
        public const string CAN_DELETE_ISSUE = "can_delete_issue";
        public const string CAN_CONTROL_ISSUE_VISIBILITY = "can_control_issue_visibility";
        public const string CAN_IMPORT_BCF = "can_import_bcf";
        public const string CAN_EXPORT_BCF = "can_export_bcf";
        public const string CAN_ADD_COMMENT = "can_add_comment";
        public const string CAN_DELETE_COMMENT = "can_delete_comment";
        public const string CAN_ADD_ATTACHMENTS = "can_add_attachments";
        public const string CAN_DELETE_ATTACHMENTS = "can_delete_attachments";
    }

    /// <summary>
    /// Holds the single viewer capability, for adding models and sheets.
    /// </summary>
    public static class Viewer
    {
        public const string ADD_MODELS_SHEETS = "add_models_sheets";
    }
}
