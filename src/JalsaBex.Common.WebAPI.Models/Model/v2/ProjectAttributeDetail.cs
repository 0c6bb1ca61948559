using Newtonsoft.Json;
using System.Collections.Generic;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Project Attribute Detail
	/// </summary>
	public class ProjectAttributeDetail : ProjectAttributeSummary
	{
		/// <summary>
		/// List of possible values for the project attributes (if this is a predefined attribute).
		/// </summary>
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public List<ProjectAttributeValue> ProjectCustomAttributeValues { get; set; }

		/// <summary>
		/// List of possible values for the project attributes (if this is a predefined attribute).
		/// </summary>
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public List<string> ProjectCustomAttributeTextValues { get; set; }
	}
}
