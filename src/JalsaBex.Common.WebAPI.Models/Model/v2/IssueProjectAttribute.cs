using JalsaBex.Common.WebAPI.Models.Common;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Issue Project Attribute
	/// </summary>
	public class IssueProjectAttribute
	{
		/// <summary>
		/// Issue Project Attribute Id
		/// </summary>
		public int Id { get; set; }
		
		/// <summary>
		/// Issue Project Attribute name
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Indicate if this issue custom attribute is a mandatory field
		/// </summary>
		public bool IsMandatory { get; set; }

		/// <summary>
		/// List of values for this attribute, if this is a predefined attribute
		/// </summary>
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public List<IssueProjectAttributeValue> PredefinedValues { get; set; }

		/// <summary>
		/// Value for this attribute, if this is a text-type attribute
		/// </summary>
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public string TextValue { get; set; }
	}
}
