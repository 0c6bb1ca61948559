using PriraTix.JalsaBex.Common.SharedTypes.Projects;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Project Attribute Detail Input
	/// </summary>
	public class ProjectAttributeDetailInput : ProjectAttributeSummaryInput
	{
		/// <summary>
		/// Custom attribute type
		/// </summary>
		[JsonConverter(typeof(StringEnumConverter))]
		[Required]
		public ProjectAttributeType Type { get; set; }

		/// <summary>
		/// List of possible values for the project attributes (if this is a predefined attribute).
		/// </summary>
		public List<ProjectAttributeValueInput> ProjectCustomAttributeValues { get; set; }
	}
}
