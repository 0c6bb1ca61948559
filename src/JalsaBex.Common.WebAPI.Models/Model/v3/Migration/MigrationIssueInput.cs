/*
 * An issue to import in one body, with a given author id and creation date, and its custom
 * attributes, comments, change logs and attachments as nested lists.
 */
using System;
using System.Collections.Generic;

namespace JalsaBex.Common.WebAPI.Models.Model.v3.Migration
{
    public class MigrationIssueInput
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public int AuthorUserId { get; set; }
        public DateTime CreationDate { get; set; }
        public List<MigrationIssueCustomAttribute> CustomAttributes { get; set; }
        public List<MigrationIssueComment> Comments { get; set; }
        public List<MigrationIssueChangeLog> ChangeLogs { get; set; }
        public List<MigrationIssueAttachment> Attachments { get; set; }
    }
}
