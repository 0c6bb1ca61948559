/*
 * Holds shared constants for the v3 API: a version suffix, route name strings, a search route
 * template, issue attribute names grouped under nested static classes, and an upload size limit.
 */
namespace PriraTix.JalsaBex.WebAPI.Models.Model.v3
{
    public static class Constants
    {
        public const string API_VERSION_SUFFIX = "_V3";
        public const string GET_SHEET_INSTANCE_ROUTE_NAME = "GetSheetInstance";
        public const string GET_SHEET_REVISION_ROUTE_NAME = "GetSheetRevision";
        public const string GET_ISSUE_ROUTE_NAME = "GetIssue";
        public const string GET_ISSUE_DETAIL_ROUTE_NAME = "GetIssueDetail";
        public const string GET_ISSUES_ROUTE_NAME = "GetIssues";
        public const string GET_VIEWPOINT_ROUTE_NAME = "GetViewpoint";
        public const string GET_PROJECT_ROUTE_NAME = "GetProject";
        public const string GET_MODEL_ROUTE_NAME = "GetModel";
        public const string GET_PROJECT_FILESET_ROUTE_NAME = "GetProjectFileSet";
        public const string GET_PROJECT_TEAM_ROUTE_NAME = "GetProjectTeam";
        /// <summary>
        /// The @ verbatim prefix here and below changes nothing, since these values contain no
        /// escape sequences.
        /// </summary>
        public const string GET_MODEL_REVISION_BASE_ROUTE_NAME = @"GetModelRevision";
        public const string GET_PROJECT_ATTRIBUTE_ROUTE_NAME = @"GetProjectAttribute";
        public const string GET_ARCHIVEDISSUES_ROUTE_NAME = @"GetArchivedIssues";
        public const string SEARCH_ISSUES_ROUTE_NAME = @"SearchIssues";
        /// <summary>
        /// A route template segment, unlike the route names above.
        /// </summary>
        public const string SEARCH_ISSUES_ROUTE_TEMPLATE = "search";

        public static class Issues
        {
            public static class HighlightableAttributes
            {
                public const string Number = "Number";
                public const string Title = "Title";
                public const string Description = "Description";
                public const string Comments = "Comments";
                public const string Attachments = "Attachments";
            }
        }
        
        /// <summary>
        /// Counted in decimal bytes: 1,500,000,000 is 1.5 GB, about 1.40 GiB, and fits in int,
        /// whose maximum is 2,147,483,647.
        /// </summary>
        public const int MAX_SIZE_OF_FILE_ACCEPTED_ON_UPLOAD = 1500000000; //1.5Gb
    }
}
