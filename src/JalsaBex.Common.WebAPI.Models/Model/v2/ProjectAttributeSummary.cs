using JalsaBex.Common.WebAPI.Models.Model.v2.Common;
using PriraTix.JalsaBex.Common.SharedTypes.Projects;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.ComponentModel.DataAnnotations;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Project Attribute Summary
	/// </summary>
	public class ProjectAttributeSummary : NamedItem
	{
		/// <summary>
		/// Id
		/// </summary>
		[Required]
		public int Id { get; set; }

		/// <summary>
		/// Custom attribute type
		/// </summary>
		[Required]
		[JsonConverter(typeof(StringEnumConverter))]
		public ProjectAttributeType Type { get; set; }
	}
}
