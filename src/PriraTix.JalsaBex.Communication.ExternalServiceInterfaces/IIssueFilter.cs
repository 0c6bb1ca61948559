/*
 * Selects issues for GetIssues, mostly by id lists for assignee, status, type, priority, zone,
 * phase, label, team and author, plus group names, creation and due date ranges and a text Term;
 * Status is obsolete beside StatusIds.
 */
using System;
using System.Collections.Generic;

namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
	public interface IIssueFilter
	{
		IList<int> AssignedToUserId { get; set; }
		[Obsolete]
		IList<IProjectIssueStatus> Status { get; set; }
		IList<int> StatusIds { get; set; }
		IList<int> TypeIds { get; set; }
		IList<int> PriorityIds { get; set; }
		IList<int> ProjectZoneIds { get; set; }
		IList<int> ProjectPhaseIds { get; set; }
		IList<int> LabelIds { get; set; }
		IList<int> TeamIds { get; set; }
		IList<string> Group { get; set; }
		IList<int> AuthorUserId { get; set; }
		IDateRange CreationDate { get; set; }
		IDateRange DueDate { get; set; }
		string Term { get; set; }
	}
}
