using System.Collections.Generic;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Project 3D Model Detail
	/// </summary>
	public class Project3DModelDetail : Project3DModelSummary
	{
		/// <summary>
		/// Project
		/// </summary>
		public ProjectSummary Project { get; set; }

		/// <summary>
		/// Revisions
		/// </summary>
		public IEnumerable<Project3DModelRevisionSummary> Revisions { get; set; }
	}
}
