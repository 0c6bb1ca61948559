namespace PriraTix.JalsaBex.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Project system names translation
	/// </summary>
	public class ProjectSystemAttributeNameTranslation
	{
		/// <summary>
		/// Language ID string
		/// </summary>
		[Newtonsoft.Json.JsonProperty(Required = Newtonsoft.Json.Required.Always)]
		public string Language { get; set; }

		/// <summary>
		/// Translated Name
		/// </summary>
		[Newtonsoft.Json.JsonProperty(Required = Newtonsoft.Json.Required.Always)]
		public string Name { get; set; }
	}
}
