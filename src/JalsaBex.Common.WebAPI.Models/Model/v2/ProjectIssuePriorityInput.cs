using JalsaBex.Common.WebAPI.Models.Model.v2.Common;
using JalsaBex.Common.WebAPI.Models.Common;
using System.ComponentModel.DataAnnotations;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Project Issue Priority Summary
	/// </summary>
	public class ProjectIssuePriorityInput : ColoredNamedItem
	{
		/// <summary>
		/// The order in which the priority should be displayed.
		/// </summary>
		[Min(0)]
		[Required]
		public int? Order { get; set; }
	}
}
