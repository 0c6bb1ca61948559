/*
 * Extends the subscription details with owner information, nullable plan and deletion dates, and
 * usage counts of users, issues and projects.
 */
using PriraTix.JalsaBex.WebAPI.Models.Model.v2;
using System;

namespace PriraTix.JalsaBex.WebAPI.Models.Model.v3
{
    public class HubDetailWithUsage : HubDetailWithSubscription
    {
        public UserSummary AuthorInfo { get; set; }
        public string HubOwnerName { get; set; }
        public string Company { get; set; }
        public DateTime? PlanEndDate { get; set; }
        public DateTime? PlanStartDate { get; set; }
        /// <summary>
        /// NumberOfUsers sits beside separate inactive, external and internal counts, and this type
        /// neither computes nor checks how they relate.
        /// </summary>
        public int NumberOfUsers { get; set; }
        public int NumberOfInactiveUsers { get; set; }
        public int NumberOfIssues { get; set; }
        public int NumberOfProjects { get; set; }
        public DateTime? DeletionDate { get; set; }
        public int NumberOfExternalUsers { get; set; }
        public int NumberOfInternalUsers { get; set; }
    }
}
