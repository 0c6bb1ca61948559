using System.Collections.Generic;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Update the detail of a 3D model
	/// </summary>
	public class Project3DModelInput
	{
		/// <summary>
		/// List of label IDs associated with the model.
		/// </summary>
		public List<int> LabelIds { get; set; }
	}
}
