/*
 * Extends ProjectSummary with a project's defaults for new issues, its per-project lookup lists
 * (phases, zones, priorities, types, statuses, labels, teams, issue groups), its
 * mandatory-attribute flags and whether the user can close issues. The default ids are nullable,
 * so an unset default stays distinct from id 0. The class only holds data; it does not check that
 * a default id appears in the matching list.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using PriraTix.JalsaBex.Common.Enums;
using PriraTix.JalsaBex.Communication.ExternalServiceInterfaces;

namespace PriraTix.JalsaBex.Data.ExternalServiceObjects
{
    /// <summary>
    /// The derived contract serializes the members inherited from ProjectSummary together with its
    /// own.
    /// </summary>
    [DataContract(Name = "Project", Namespace = "http://JalsaBex.co/ExternalClientService/2015/11/Project")]
    public class Project : ProjectSummary, IProject
    {
        /// <summary>
        /// Only zones and phases get initial lists. Priorities, types, statuses, labels, teams,
        /// issue groups and IssueMandatoryAttributes stay null until assigned.
        /// </summary>
        public Project()
        {
            // The empty lists exist only for instances built in code, because
            // DataContractSerializer skips constructors and a payload without these members leaves
            // them null.
            ProjectZones = new List<IProjectZone>();
            ProjectPhases = new List<IProjectPhase>();
        }

        /// <inheritdoc />
        [DataMember]
        [Display(Name = "Default due date for new issues")]
        public int DefaultDueDateDays { get; set; }

        /// <inheritdoc />
        [DataMember]
        public int? DefaultProjectPhaseId { get; set; }

        /// <inheritdoc />
        [DataMember]
        public int? DefaultProjectZoneId { get; set; }

        /// <inheritdoc />
        [DataMember]
        public int? DefaultProjectIssueStatusId { get; set; }

        /// <inheritdoc />
        [DataMember]
        public int? DefaultProjectIssuePriorityId { get; set; }

        /// <inheritdoc />
        [DataMember]
        public int? DefaultProjectIssueTypeId { get; set; }

        /// <inheritdoc />
        [DataMember]
        public int? DefaultProjectIssueLabelId { get; set; }

        /// <inheritdoc />
        [DataMember]
        public ColorAttributePropertyType DefaultColorAttributeProperty { get; set; }

        /// <inheritdoc />
        [DataMember]
        public IList<IProjectPhase> ProjectPhases { get; set; }

        /// <inheritdoc />
        [DataMember]
        public IList<IProjectZone> ProjectZones { get; set; }

        /// <inheritdoc />
        [DataMember]
        public IList<IProjectIssuePriority> ProjectPriorities { get; set; }

        /// <inheritdoc />
        [DataMember]
        public IList<IProjectIssueType> ProjectTypes { get; set; }

        /// <inheritdoc />
        [DataMember]
        public IList<IProjectIssueStatus> ProjectStatuses { get; set; }

        /// <inheritdoc />
        [DataMember]
        public IList<IProjectIssueLabel> ProjectIssueLabels { get; set; }

        /// <inheritdoc />
        [DataMember]
        public IList<IProjectTeam> ProjectTeams { get; set; }

        /// <inheritdoc />
        [DataMember]
        public IList<string> ProjectIssueGroups { get; set; }

        /// <inheritdoc />
        [DataMember]
        public IIssueMandatoryAttributes IssueMandatoryAttributes { get; set; }

        /// <inheritdoc />
        [DataMember]
        public bool CanUserCloseIssues { get; set; }
    }
}
