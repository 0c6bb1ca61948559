using System.Collections.Generic;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Update the details of a 3D model revision
	/// </summary>
	public class Project3DModelRevisionInput
	{
		/// <summary>
		/// List of label IDs associated with the model revision.
		/// </summary>
		public List<int> LabelIds { get; set; }
	}
}
