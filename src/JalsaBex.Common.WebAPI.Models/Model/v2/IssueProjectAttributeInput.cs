using JalsaBex.Common.WebAPI.Models.Properties;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Project Attribute
	/// </summary>
	public class IssueProjectAttributeInput
	{
		/// <summary>
		/// Project Attribute Id
		/// </summary>
		[Required]
		public int ProjectAttributeId { get; set; }

		/// <summary>
		/// Project Attribute Values
		/// </summary>
		public List<int> ProjectAttributeValueIds { get; set; }

		/// <summary>
		/// Constants.MaxCustomAttributeLength
		/// </summary>
		[MaxLength(100, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "CustomAttributeMaxLength")]
		public string Value { get; set; }
	}
}
