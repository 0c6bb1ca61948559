namespace JalsaBex.Common.WebAPI.Models.Model.v3.Issue
{
    /// <summary>
    /// Issues to archive in one call.
    /// </summary>
    public class IssuePatchArchiveIssues
    {
        /// <summary>
        /// The IDs of every issue to archive in this one request.
        /// </summary>
        public int[] IssuesIds { get; set; }
    }
}
