/*
 * A comment as read back: its id, text, date and the author's summary.
 */
using System;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class CommentSummary
    {
        public int Id { get; set; }

        public string Comment { get; set; }

        public DateTime Date { get; set; }

        public UserSummary Author { get; set; }
    }
}
