using System;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using Newtonsoft.Json;

// ReSharper disable once CheckNamespace
namespace JalsaBex.Common.WebAPI.Models.Model.v3 {
    /// <summary>
    /// Adds ownership, plan dates and usage counts to the subscription view.
    /// </summary>
    public class HubDetailWithUsage : HubDetailWithSubscription {
        public UserSummary AuthorInfo { get; set; }
        public string HubOwnerName { get; set; }
        public string Company { get; set; }
        /// <summary>Hub subscription end date.</summary>
        /// <example>2018-09-27T00:00:00</example>
        public DateTime? PlanEndDate { get; set; }
        /// <summary>Hub subscription start date.</summary>
        /// <example>2018-08-13T00:00:00</example>
        public DateTime? PlanStartDate { get; set; }

        /// <summary>
        /// Plain ints, so a count never filled in reads 0, the same as an empty one.
        /// </summary>
        public int NumberOfUsers { get; set; }
        public int NumberOfInactiveUsers { get; set; }
        public int NumberOfIssues { get; set; }
        public int NumberOfProjects { get; set; }

        /// <summary>
        /// Nullable, unlike HubCreationDate in the base class; null means no date is set.
        /// </summary>
        public DateTime? DeletionDate { get; set; }

        /// <summary>Hub external users count.</summary>
        public int NumberOfExternalUsers { get; set; }

        /// <summary>Hub internal users count.</summary>
        public int NumberOfInternalUsers { get; set; }
    }
}
