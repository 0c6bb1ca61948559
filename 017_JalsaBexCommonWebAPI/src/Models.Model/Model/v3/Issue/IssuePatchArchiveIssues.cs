using System.Collections.Generic;

namespace JalsaBex.Common.WebAPI.Models.Model.v3.Issue
{
    /// <summary>
    /// Issues to archive in one call.
    /// </summary>
    public class IssuePatchArchiveIssues
    {
        public List<int> IssuesIds { get; set; }
    }
}
