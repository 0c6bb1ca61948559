using System.Diagnostics;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Project 3D Model Summary
	/// </summary>
	[DebuggerDisplay("Id.{Id}: {Name}")]
	public class Project3DModelSummary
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
		/// Folder
		/// </summary>
		public Project3DModelFolderSummary Folder { get; set; }
	}
}
