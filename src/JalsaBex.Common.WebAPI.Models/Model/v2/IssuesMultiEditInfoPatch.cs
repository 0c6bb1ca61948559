using System;
using System.Collections.Generic;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Multi Edit Information to apply to a collection of issues
	/// </summary>
	public class IssuesMultiEditInfoPatch
	{
		/// <summary>
		/// Assigned To user ID
		/// </summary>
		public int? AssignedToUserId { get; set; }

		/// <summary>
		/// Due Date value
		/// </summary>
		public DateTime? DueDate { get; set; }

		/// <summary>
		/// Issue group (sometimes referenced as level)
		/// </summary>
		public string Group { get; set; }

		/// <summary>
		/// Collection of labels IDs to select in the issues
		/// </summary>
		public IList<int> LabelIds { get; set; }

		/// <summary>
		/// Priority Id
		/// </summary>
		public int? PriorityId { get; set; }

		/// <summary>
		/// Phase Id
		/// </summary>
		public int? PhaseId { get; set; }

		/// <summary>
		/// Status Id
		/// </summary>
		public int? StatusId { get; set; }

		/// <summary>
		/// Teams Id collection
		/// </summary>
		public IList<int> TeamIds { get; set; }

		/// <summary>
		/// Type Id
		/// </summary>
		public int? TypeId { get; set; }

		/// <summary>
		/// Zone Id
		/// </summary>
		public int? ZoneId { get; set; }

		/// <summary>
		/// Custom Attributes
		/// </summary>
		public IList<IssueCustomAttributeInput> CustomAttributes { get; set; }

		/// <summary>
		/// Issue confidentiality setting
		/// </summary>
		public bool? IsRestricted { get; set; }

		/// <summary>
		/// Replace title. 
		/// If search title is given, only 
		/// the parts of the Title containing the SearchTitle expression will be replaced.
		/// </summary>
		public string Title { get; set; }

		/// <summary>
		/// Replace description. 
		/// If search description is given, only 
		/// the parts of the Description containing the SearchDescription expression will be replaced.
		/// </summary>
		public string Description { get; set; }

		/// <summary>
		/// List of teams to notify (used when IsRestricted = true)
		/// </summary>
		public List<int> TeamsToNotifyIds { get; set; }

		/// <summary>
		/// List of users to notify (used when IsRestricted = true)
		/// </summary>
		public List<int> UsersToNotifyIds { get; set; }
	}
}
