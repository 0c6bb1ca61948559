/*
 * Comment text to add to an issue; other fields come from the Mentioned base.
 */
using JalsaBex.Common.WebAPI.Models.Model.v2.Common;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class IssueCommentInput : Mentioned
    {
        public string Comment { get; set; }
    }
}
