/*
 * Holds the criteria of an issue search: free text and description, id lists for people,
 * confidentiality and classification values, issue groups, date ranges and two optional flags.
 */
using System;
using System.Collections.Generic;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    /// <summary>
    /// Issue filter, sent as query parameters by the IssueFilterSerializer.
    /// </summary>
    public class IssueFilterSummary
    {
        public string Term { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Each of these lists holds integer ids, not summaries, of users, confidentiality entries
        /// or project values.
        /// </summary>
        public List<int> AssignedToUserIds { get; set; }

        public List<int> AuthorUserIds { get; set; }

        public List<int> ConfidentialityIds { get; set; }

        public List<int> DisciplineIds { get; set; }

        public List<int> PriorityIds { get; set; }

        public List<int> ProjectPhaseIds { get; set; }

        public List<int> ProjectZoneIds { get; set; }

        public List<int> StatusIds { get; set; }

        public List<int> TypeIds { get; set; }

        public List<string> IssueGroups { get; set; }

        /// <summary>
        /// Creation and due dates each come as a nullable start and end, so either bound can be
        /// null on its own.
        /// </summary>
        public DateTime? CreationDateStart { get; set; }

        public DateTime? CreationDateEnd { get; set; }

        public DateTime? DueDateStart { get; set; }

        public DateTime? DueDateEnd { get; set; }

        /// <summary>
        /// Visibility and IsUnlinked are nullable so a filter can leave them unset.
        /// </summary>
        public int? Visibility { get; set; }

        public bool? IsUnlinked { get; set; }

        public List<string> CustomAttributes { get; set; }
    }
}
