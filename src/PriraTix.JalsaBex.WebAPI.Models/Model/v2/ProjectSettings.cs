using PriraTix.JalsaBex.Common.SharedTypes.Projects;
using PriraTix.JalsaBex.WebAPI.Models.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using PriraTixDomain = PriraTix.JalsaBex.WebAPI.Models.Model.v2.Enums;

namespace PriraTix.JalsaBex.WebAPI.Models.Model.v2
{
    /// <summary>
    /// Project Settings
    /// </summary>
    public class ProjectSettings
    {
        /// <summary>
        /// Default due date
        /// </summary>
        public int DefaultDueDateDays { get; set; }

        /// <summary>
        /// The ID of the ProjectIssueStatus, if any, marking an issue as 'closed'
        /// </summary>
        public int? ClosedProjectIssueStatusId { get; set; }

        /// <summary>
        /// The ID of the ProjectPhase, if any, providing the default value for issues
        /// </summary>
        public int? DefaultProjectPhaseId { get; set; }

        /// <summary>
        /// The ID of the ProjectZone, if any, providing the default value for issues
        /// </summary>
        public int? DefaultProjectZoneId { get; set; }

        /// <summary>
        /// The ID of the ProjectIssueLabel, if any, providing the default value for issues
        /// </summary>
        public int? DefaultProjectIssueLabelId { get; set; }

        /// <summary>
        /// The ID of the ProjectIssuePriority, if any, providing the default value for issues
        /// </summary>
        public int? DefaultProjectIssuePriorityId { get; set; }

        /// <summary>
        /// The ID of the ProjectIssueStatus, if any, providing the default value for issues
        /// </summary>
        public int? DefaultProjectIssueStatusId { get; set; }

        /// <summary>
        /// The ID of the ProjectIssueType, if any, providing the default value for issues
        /// </summary>
        public int? DefaultProjectIssueTypeId { get; set; }

        /// <summary>
        /// The default project attribute to base the issue color on
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public PriraTixDomain.ColorAttributePropertyType DefaultColorAttributeProperty { get; set; }

        /// <summary>
        /// The ID of the default custom attribute if any.         
        /// </summary>
        [Min(1)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int? DefaultColorCustomAttributeId { get; set; }

        /// <summary>
        /// Flag to set if the 'zone' issue attribute is mandatory when creating or updating an issue.
        /// </summary>
        [Required]
        public bool IssueMandatoryAttributesZone { get; set; }

        /// <summary>
        /// Flag to set if the 'phase' issue attribute is mandatory when creating or updating an issue.
        /// </summary>
        [Required]
        public bool IssueMandatoryAttributesPhase { get; set; }

        /// <summary>
        /// Flag to set if the 'assigned to' issue attribute is mandatory when creating or updating an issue.
        /// </summary>
        [Required]
        public bool IssueMandatoryAttributesAssignedTo { get; set; }

        /// <summary>
        /// Flag to set if the 'priority' issue attribute is mandatory when creating or updating an issue.
        /// </summary>
        [Required]
        public bool IssueMandatoryAttributesPriority { get; set; }

        /// <summary>
        /// Flag to set if the 'labels' issue attribute is mandatory when creating or updating an issue.
        /// </summary>
        [Required]
        public bool IssueMandatoryAttributesLabel { get; set; }

        /// <summary>
        /// Flag to set if the 'team' issue attribute is mandatory when creating or updating an issue.
        /// </summary>
        [Required]
        public bool IssueMandatoryAttributesTeam { get; set; }

        /// <summary>
        /// Flag to set if the 'group' issue attribute is mandatory when creating or updating an issue.
        /// </summary>
        [Required]
        public bool IssueMandatoryAttributesIssueGroup { get; set; }

        /// <summary>
        /// Flag to set if the 'due date' issue attribute is mandatory when creating or updating an issue.
        /// </summary>
        public bool IssueMandatoryAttributesDueDate { get; set; }

        /// <summary>
        /// Flag to set if the 'notify' issue attribute is mandatory when creating or updating an issue.
        /// </summary>
        [Required]
        public bool IssueMandatoryAttributesNotify { get; set; }

        /// <summary>
        /// Flag to set if the 'status' issue attribute is mandatory when creating or updating an issue.
        /// </summary>
        [Required]
        public bool IssueMandatoryAttributesStatus { get; set; }

        /// <summary>
        /// Flag to set if the 'type' issue attribute is mandatory when creating or updating an issue.
        /// </summary>
        [Required]
        public bool IssueMandatoryAttributesType { get; set; }

        /// <summary>
        /// List of project custom attribute ids that are mandatory when updating an issue.
        /// </summary>
        public List<int> IssueMandatoryCustomAttributeId { get; set; }

        /// <summary>
        /// Default project custom attribute
        /// </summary>
        public List<DefaultProjectCustomAttribute> DefaultProjectCustomAttributes { get; set; }
    }
}
