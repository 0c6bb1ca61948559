using JalsaBex.Common.WebAPI.Models.Model.v2.Common;
using System.ComponentModel.DataAnnotations;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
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
