namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    /// <summary>
    /// Model Constants.
    /// </summary>
    public static partial class Constants
    {
        /// <summary>
        /// Append this to the end of existing types (Issue, issueStatus, ...), to
        /// add support to API V2 with less impact.
        /// </summary>
        public const string API_VERSION_SUFFIX = "_V2";

        /// <summary>
        /// Route name defining how to access a SheetInstance.
        /// </summary>
        public const string GET_SHEET_INSTANCE_ROUTE_NAME = "GetSheetInstance";

        /// <summary>
        /// Route name defining how to access a SheetRevision.
        /// </summary>
        public const string GET_SHEET_REVISION_ROUTE_NAME = "GetSheetRevision";

        /// <summary>
        /// Route name defining how to access an Issue.
        /// </summary>
        public const string GET_ISSUE_ROUTE_NAME = "GetIssue";

        /// <summary>
        /// Route name defining how to access Issues.
        /// </summary>
        public const string GET_ISSUES_ROUTE_NAME = "GetIssues";

        /// <summary>
        /// Route name defining how to access a Viewpoint.
        /// </summary>
        public const string GET_VIEWPOINT_ROUTE_NAME = "GetViewpoint";

        /// <summary>
        /// Route name defining how to access a Project.
        /// </summary>
        public const string GET_PROJECT_ROUTE_NAME = "GetProject";

        /// <summary>
        /// Route name defining how to access a Model.
        /// </summary>
        public const string GET_MODEL_ROUTE_NAME = "GetModel";

        /// <summary>
        /// Route name defining how to access a Model Revision.
        /// </summary>
        public const string GET_MODEL_REVISION_BASE_ROUTE_NAME = "GetModelRevision";

        /// <summary>
        /// Route name defining how to access a Project Attribute.
        /// </summary>
        public const string GET_PROJECT_ATTRIBUTE_ROUTE_NAME = "GetProjectAttribute";

        /// <summary>
        /// Route name defining paging of Archived Issues.
        /// </summary>
        public const string GET_ARCHIVEDISSUES_ROUTE_NAME = "GetArchivedIssues";

        /// <summary>
        /// Max size of file accepted in the dita file.
        /// </summary>
        public const int MAX_SIZE_OF_FILE_ACCEPTED_ON_UPLOAD = 1500000000;

        /// <summary>
        /// Max page size accepetd to get list of entity.
        /// </summary>
        public const int MAX_PAGE_SIZE = 100;
    }
}
