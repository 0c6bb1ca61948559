/*
 * One view comment with its unique id, text, date and author title, listed under
 * SourceContextInformation.
 */
using System;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class ViewCommentInput
    {
        public string CommentUniqueId { get; set; }
        public string Value { get; set; }
        public DateTime Date { get; set; }
        public string AuthorTitle { get; set; }
    }
}
