namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Update the detail of a 3D model
	/// </summary>
	public class Project3DModelUpdate
	{
		/// <summary>
		/// Folder ID
		/// </summary>
		public int? FolderId { get; set; }
	}
}
