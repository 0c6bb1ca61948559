using PriraTix.JalsaBex.WebAPI.Models.Common;
using System.ComponentModel.DataAnnotations;

namespace PriraTix.JalsaBex.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Project Input
	/// </summary>
	public class ProjectTemplateInput : NamedItem
	{
		/// <summary>
		/// Project Id used to create the project template
		/// </summary>
		[Required]
		[Min(1)]
		public int SourceProjectId { get; set; }
	}
}
