using System.ComponentModel.DataAnnotations;

namespace PriraTix.JalsaBex.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Project Issue Priority
	/// </summary>
	public class ProjectIssuePriority : ColoredNamedItemId
	{
		/// <summary>
		/// The order in which the priority should be displayed.
		/// </summary>
		[Required]
		public int Order { get; set; }
	}
}
