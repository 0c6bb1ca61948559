/*
 * Describes an issue as exchanged through the service: identity, number, title, description,
 * dates, assignment, classification, notification lists and viewpoints. Several lookups appear
 * twice, as a nullable id and as an object (PriorityId and Priority, StatusId and Status, TypeId
 * and Type), so both may need setting. Members marked obsolete name their replacements: view data
 * moved to Viewpoints, clash data to ClashGroup, and CreationSource to Source.
 */
using System;
using System.Collections.Generic;
using PriraTix.JalsaBex.Common.Enums;

namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
	public interface IIssue
	{
		[Obsolete("Moved to object AssignedToUser")]
		string AssignedToUserEmail { get; set; }
		/// <summary>
		/// Nullable, so an issue can carry no assigned user id.
		/// </summary>
		int? AssignedToUserId { get; set; }
		[Obsolete("Moved to Viewpoints")]
		ICameraInformation CameraInformation { get; set; }
		DateTime CreationDate { get; set; }

		[Obsolete("2018-01-03; Use Source field now.")]
		string CreationSource { get; set; }
		SourceType Source { get; set; }

		string CreationSourceVersion { get; set; }
		DateTime? LastModificationDate { get; set; }
		string Description { get; set; }
		DateTime? DueDate { get; set; }
		string Group { get; set; }
		int Id { get; set; }
		IList<IProjectIssueLabel> Labels { get; set; }
		int Number { get; set; }
		IProjectIssuePriority Priority { get; set; }
		int? PriorityId { get; set; }
		int ProjectId { get; set; }
		int? ProjectPhaseId { get; set; }
		int? ProjectZoneId { get; set; }
		IProjectIssueStatus Status { get; set; }
		int? StatusId { get; set; }
		IList<int> Teams { get; set; }
		string Title { get; set; }
		int? TypeId { get; set; }
		IProjectIssueType Type { get; set; }
		[Obsolete("Moved to ClashGroup")]
		IClash Clash { get; set; }
		/// <summary>
		/// Both notification lists hold ids, matching the TeamIds and UserIds shape of
		/// IIssueNotificationList.
		/// </summary>
		IList<int> TeamsToNotify { get; set; }
		 IList<int> UsersToNotify { get; set; }
		/// <summary>
		/// Kept apart from Viewpoints, so a count is available even where that list is not filled.
		/// </summary>
		int NumberOfViewpoints { get; set; }

		/// <summary>
		/// Returns a list of viewpoints.  Is only filled when using CreateIssue and GetIssue API Calls.
		/// </summary>
		IList<IIssueViewpoint> Viewpoints { get; set; }

		[Obsolete("Moved to Viewpoints")]
		byte[] Snapshot { get; set; }
		[Obsolete("Moved to Viewpoints")]
		string SnapshotUrl { get; set; }
		[Obsolete("Moved to Viewpoints")]
		string ThumbnailUrl { get; set; }
		[Obsolete("Moved to Viewpoints")]
		IIssueViewState ViewState { get; set; }
		[Obsolete("Moved to Viewpoints")]
		byte[] CompressedSelectedElements { get; set; }
		[Obsolete("Moved to Viewpoints")]
		byte[] CompressedHiddenElements { get; set; }
		[Obsolete("Moved to Viewpoints")]
		bool HasHiddenElements { get; set; }
		/// <summary>
		/// Nullable index into Viewpoints; null means no default is named.
		/// </summary>
		int? DefaultViewpointIndex { get; set; }
		IClashGroup ClashGroup { get; set; }
		IUser AssignedToUser { get; set; }
		IUser Author { get; set; }
	}
}
