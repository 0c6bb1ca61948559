/*
 * Per-project issue defaults and mandatory-attribute rules. Nullable ids name the default phase,
 * zone, label, priority, status and type. Boolean flags mark which issue attributes must be
 * filled, and two lists name the mandatory and the defaulted custom attributes.
 */
using System.Collections.Generic;
using JalsaBex.Common.WebAPI.Models.Common;
using JalsaBex.Common.WebAPI.Models.Model.v2.Enums;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class ProjectSettings
    {
        /// <summary>
        /// This is non-nullable, so a payload without it binds as 0.
        /// </summary>
        public int DefaultDueDateDays { get; set; }

        public int? ClosedProjectIssueStatusId { get; set; }

        public int? DefaultProjectPhaseId { get; set; }

        public int? DefaultProjectZoneId { get; set; }

        public int? DefaultProjectIssueLabelId { get; set; }

        public int? DefaultProjectIssuePriorityId { get; set; }

        public int? DefaultProjectIssueStatusId { get; set; }

        public int? DefaultProjectIssueTypeId { get; set; }

        /// <summary>
        /// Serialized as the enum member name rather than its number.
        /// </summary>
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public ColorAttributePropertyType DefaultColorAttributeProperty { get; set; }

        /// <summary>
        /// Left out of serialized JSON when null, so clients see no key instead of a null value.
        /// </summary>
        [Min(1)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int? DefaultColorCustomAttributeId { get; set; }

        /// <summary>
        /// These flags are non-nullable bools, so a request that omits one gets false after
        /// deserialization.
        /// </summary>
        [Required]
        public bool IssueMandatoryAttributesZone { get; set; }

        [Required]
        public bool IssueMandatoryAttributesPhase { get; set; }

        [Required]
        public bool IssueMandatoryAttributesAssignedTo { get; set; }

        [Required]
        public bool IssueMandatoryAttributesPriority { get; set; }

        [Required]
        public bool IssueMandatoryAttributesLabel { get; set; }

        [Required]
        public bool IssueMandatoryAttributesTeam { get; set; }

        [Required]
        public bool IssueMandatoryAttributesIssueGroup { get; set; }

        public bool IssueMandatoryAttributesDueDate { get; set; }

        [Required]
        public bool IssueMandatoryAttributesNotify { get; set; }

        [Required]
        public bool IssueMandatoryAttributesStatus { get; set; }

        [Required]
        public bool IssueMandatoryAttributesType { get; set; }

        /// <summary>
        /// Ids of custom attributes that are mandatory, alongside the fixed system-attribute flags
        /// above.
        /// </summary>
        public List<int> IssueMandatoryCustomAttributeId { get; set; }

        public List<DefaultProjectCustomAttribute> DefaultProjectCustomAttributes { get; set; }
    }
}
