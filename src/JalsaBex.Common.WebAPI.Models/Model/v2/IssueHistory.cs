/*
 * An issue's history as a list of change sets; each set records its author, creation date and
 * change type, and lists its property changes with old and new values as strings.
 */
using System;
using System.Collections.Generic;
using JalsaBex.Common.WebAPI.Models.Model.v2.Enums;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class IssueHistory
    {
        public List<IssueChangeSet> ChangeSets { get; set; }
    }

    public class IssueChangeSet
    {
        public UserSummary Author { get; set; }

        public DateTime CreationDate { get; set; }

        public ChangeType ChangeType { get; set; }

        public List<IssueChange> Changes { get; set; }
    }

    public class IssueChange
    {
        public string Property { get; set; }

        public string OldValue { get; set; }

        public string NewValue { get; set; }
    }
}
