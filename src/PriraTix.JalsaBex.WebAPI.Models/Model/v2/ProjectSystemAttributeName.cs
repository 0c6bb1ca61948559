using System.Collections.Generic;

namespace PriraTix.JalsaBex.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Project System Attribute Name
	/// </summary>
	public class ProjectSystemAttributeName
	{
		/// <summary>
		/// System Attribute Type
		/// </summary>
		[Newtonsoft.Json.JsonProperty(Required = Newtonsoft.Json.Required.Always)]
		[Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
		public PriraTix.JalsaBex.Common.SharedTypes.Projects.ProjectSystemAttributeType Type { get; set; }

		/// <summary>
		/// List of new names to use for what UI calls system attribute.
		/// </summary>
		[Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public List<ProjectSystemAttributeNameTranslation> Translations { get; set; }
	}
}
