using System.Collections.Generic;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Project 2D Sheet Detail
	/// </summary>
	public class Project2DSheetDetail : Project2DSheetSummary
	{
		/// <summary>
		/// Project
		/// </summary>
		public ProjectSummary Project { get; set; }

		/// <summary>
		/// Folder
		/// </summary>
		public ProjectSheetsFolderSummary Folder { get; set; }

		/// <summary>
		/// Revisions
		/// </summary>
		public IEnumerable<Project2DSheetRevisionSummary> Revisions { get; set; }
	}
}
