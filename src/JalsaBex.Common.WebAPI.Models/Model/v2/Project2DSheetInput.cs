using System.Collections.Generic;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Project 2D Sheet Input
	/// </summary>
	public class Project2DSheetInput
	{
		/// <summary>
		/// Name
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Unique ID
		/// </summary>
		public string UniqueId { get; set; }

		/// <summary>
		/// Instances
		/// </summary>
		public List<Project2DSheetInstanceInput> Instances { get; set; }
	}
}
