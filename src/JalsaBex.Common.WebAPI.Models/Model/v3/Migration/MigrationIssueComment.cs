/*
 * Holds one comment of a migrated issue with its author's user id, timestamp and text.
 */
using System;

namespace JalsaBex.Common.WebAPI.Models.Model.v3.Migration
{
    public class MigrationIssueComment
    {
        public int AuthorUserId { get; set; }
        public DateTime CreationDate { get; set; }
        public string Comment { get; set; }
    }
}
