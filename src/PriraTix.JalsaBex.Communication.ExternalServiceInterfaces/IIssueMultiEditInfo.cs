/*
 * Values for ApplyIssuesMultiEditValues: nullable ids and due date, group text, and label and team
 * id lists, each of which can be left null when that attribute is not being edited.
 */
using System;
using System.Collections.Generic;

namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
	public interface IIssueMultiEditInfo
	{
		int? AssignedToUserId { get; set; }
		string Group { get; set; }
		IEnumerable<int> Labels { get; set; }
		int? PriorityId { get; set; }
		int? ProjectPhaseId { get; set; }
		int? ProjectZoneId { get; set; }
		int? StatusId { get; set; }
		IEnumerable<int> Teams { get; set; }
		int? TypeId { get; set; }
		DateTime? DueDate { get; set; }
	}
}
