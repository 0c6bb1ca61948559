namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Project 3D Model Folder Summary
	/// </summary>
	public class Project3DModelFolderSummary
	{
		/// <summary>
		/// ID
		/// </summary>
		public int Id { get; set; }

		/// <summary>
		/// Name
		/// </summary>
		public string Name { get; set; }
	}
}
