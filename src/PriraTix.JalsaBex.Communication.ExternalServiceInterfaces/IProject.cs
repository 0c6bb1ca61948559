/*
 * Extends the project summary with the project's phase, zone, priority, type, status, label and
 * team lists, its issue group names, per-list default ids, the mandatory attribute flags and
 * whether the user may close issues.
 */
using System.Collections.Generic;

namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
    public interface IProject : IProjectSummary
    {        
        IList<IProjectPhase> ProjectPhases { get; set; }       
        IList<IProjectZone> ProjectZones { get; set; }
        
        int DefaultDueDateDays { get; set; }
        /// <summary>
        /// Each default id is nullable, so a project may have no default for that list;
        /// DefaultDueDateDays, by contrast, always holds a number.
        /// </summary>
        int? DefaultProjectPhaseId { get; set; }
        int? DefaultProjectZoneId { get; set; }
        int? DefaultProjectIssueStatusId { get; set; }
        int? DefaultProjectIssuePriorityId { get; set; }
        int? DefaultProjectIssueTypeId { get; set; }        
        int? DefaultProjectIssueLabelId { get; set; }

        Common.Enums.ColorAttributePropertyType DefaultColorAttributeProperty { get; set; }

        IList<IProjectIssuePriority> ProjectPriorities { get; set; }       
        IList<IProjectIssueType> ProjectTypes { get; set; }        
        IList<IProjectIssueStatus> ProjectStatuses { get; set; }
        IList<IProjectIssueLabel> ProjectIssueLabels { get; set; }        
        IList<IProjectTeam> ProjectTeams { get; set; }
        IList<string> ProjectIssueGroups { get; set; }

        IIssueMandatoryAttributes IssueMandatoryAttributes { get; set; }

        bool CanUserCloseIssues { get; set; }        
    }
}
