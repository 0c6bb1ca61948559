/*
 * Records one change-log entry of a migrated issue: who made it, when, what kind of change, and a
 * description.
 */
using System;

namespace JalsaBex.Common.WebAPI.Models.Model.v3.Migration
{
    public class MigrationIssueChangeLog
    {
        public int AuthorUserId { get; set; }
        public DateTime CreationDate { get; set; }
        public string ChangeType { get; set; }
        public string Description { get; set; }
    }
}
