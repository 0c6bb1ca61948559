using System.Collections.Generic;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Project Detail
	/// </summary>
	public class ProjectDetail : ProjectSummary
	{
		/// <summary>
		/// Total number of issues in the project
		/// </summary>
		public int TotalIssues { get; set; }

		/// <summary>
		/// List of groups in this project
		/// </summary>
		public List<string> IssuesGroups { get; set; }

		/// <summary>
		/// List of disciplines for this project
		/// </summary>
		public List<ProjectIssueDiscipline> Disciplines { get; set; }

		/// <summary>
		/// List of priorities for this project
		/// </summary>
		public List<ProjectIssuePriority> Priorities { get; set; }

		/// <summary>
		/// List of statuses for this project
		/// </summary>
		public List<ProjectIssueStatus> Statuses { get; set; }

		/// <summary>
		/// List of types for this project
		/// </summary>
		public List<ProjectIssueType> Types { get; set; }

		/// <summary>
		/// List of phases for this project
		/// </summary>
		public List<ProjectPhase> Phases { get; set; }

		/// <summary>
		/// List of zones for this project
		/// </summary>
		public List<ProjectZone> Zones { get; set; }

		/// <summary>
		/// List of users that have contributed to the project
		/// </summary>
		public List<UserSummary> Users { get; set; }

		/// <summary>
		/// List of teams for this project
		/// </summary>
		public List<ProjectTeam> Teams { get; set; }

		/// <summary>
		/// Project Settings
		/// </summary>
		public ProjectSettings ProjectSettings { get; set; }

		/// <summary>
		/// Project custom attributes
		/// </summary>
		public List<ProjectAttributeDetail> ProjectCustomAttributes { get; set; }

		/// <summary>
		/// List of system attribute names that can be translated.
		/// </summary>
		public List<ProjectSystemAttributeName> ProjectSystemAttributeNames { get; set; }
	}
}
