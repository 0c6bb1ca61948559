using System.ComponentModel.DataAnnotations;

namespace PriraTix.JalsaBex.WebAPI.Models.Model.v2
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
