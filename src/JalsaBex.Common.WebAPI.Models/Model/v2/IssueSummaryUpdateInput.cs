using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    /// <summary>
    /// Issue input
    /// </summary>
    public class IssueSummaryUpdateInput
    {
        /// <summary>
        /// Issue title
        /// </summary>
        [Required]
        public string Title { get; set; }

        /// <summary>
        /// Issue description
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Issue group (sometimes referenced as level)
        /// </summary>
        public string Group { get; set; }

        /// <summary>
        /// Assigned To user ID
        /// </summary>
        public int? AssignedToUserId { get; set; }

        /// <summary>
        /// Due Date
        /// </summary>
        public DateTime? DueDate { get; set; }

        /// <summary>
        /// Project Phase Id
        /// </summary>
        public int? ProjectPhaseId { get; set; }

        /// <summary>
        /// Project Zone Id
        /// </summary>
        public int? ProjectZoneId { get; set; }

        /// <summary>
        /// Priority Id
        /// </summary>
        [Required]
        public int? PriorityId { get; set; }

        /// <summary>
        /// Status Id
        /// </summary>
        [Required]
        public int? StatusId { get; set; }

        /// <summary>
        /// Type Id
        /// </summary>
        [Required]
        public int? TypeId { get; set; }

        /// <summary>
        /// Viewpoint Id
        /// </summary>
        public int? DefaultViewpointId { get; set; }

        /// <summary>
        /// Disciplines list
        /// </summary>
        public List<int> Disciplines { get; set; }

        /// <summary>
        /// Confidentiality
        /// </summary>
        public IssueConfidentialityInput Confidentiality { get; set; }

        /// <summary>
        /// Users to be notified (used when IsPrivate = true).
        /// </summary>
        public IssueNotifyListInput NotifyList { get; set; }

        /// <summary>
        /// Attributes informations
        /// </summary>
        public List<IssueProjectAttributeInput> CustomAttributes { get; set; }

        /// <summary>
        /// Viewpoints to delete
        /// </summary>
        public List<int> ViewpointToDeleteId { get; set; }

        /// <summary>
        /// Flag indicating the issue is to be created as restricted when imported or updated
        /// </summary>
        public bool? IsRestricted { get; set; }
    }
}
