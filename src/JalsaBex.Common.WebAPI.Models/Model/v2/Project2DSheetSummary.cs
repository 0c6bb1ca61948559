using System;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Project 2D Sheet Summary
	/// </summary>
	public class Project2DSheetSummary
	{
		/// <summary>
		/// ID
		/// </summary>
		public int Id { get; set; }

		/// <summary>
		/// Name
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Unique ID
		/// </summary>
		public string UniqueId { get; set; }

		/// <summary>
		/// Folder Id
		/// </summary>
		public int? FolderId { get; set; }

		/// <summary>
		/// Version number
		/// </summary>
		public int Version { get; set; }
	}
}
