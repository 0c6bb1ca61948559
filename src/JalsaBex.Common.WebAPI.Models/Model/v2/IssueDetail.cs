using System.Collections.Generic;
using JalsaBex.Common.WebAPI.Models.Model.v2.Common;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    /// <summary>
    /// An issue with its comments and attachments.
    /// </summary>
    public class IssueDetail : IssueSummary
    {
        /// <summary>
        /// The full comment list, while the inherited CommentsCount only gives a total.
        /// </summary>
        public List<CommentSummary> IssueComments { get; set; }

        public List<Attachment> Attachments { get; set; }
    }
}
