using System.Collections.Generic;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Project 2D Sheet Revision Detail
	/// </summary>
	public class Project2DSheetRevisionDetail : Project2DSheetRevisionSummary
	{
		/// <summary>
		/// Instances
		/// </summary>
		public IEnumerable<Project2DSheetInstanceDetail> Instances { get; set; }
	}
}
