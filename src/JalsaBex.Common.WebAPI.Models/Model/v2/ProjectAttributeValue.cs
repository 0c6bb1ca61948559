using System.ComponentModel.DataAnnotations;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Project Attribute Value
	/// </summary>
	public class ProjectAttributeValue : ProjectAttributeValueInput
	{
		/// <summary>
		/// Id
		/// </summary>
		[Required]
		public int Id { get; set; }
	}
}
