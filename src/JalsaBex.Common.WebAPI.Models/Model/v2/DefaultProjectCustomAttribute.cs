using JalsaBex.Common.WebAPI.Models.Common;
using System.ComponentModel.DataAnnotations;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Default project custom attribute input
	/// </summary>
	public class DefaultProjectCustomAttribute
	{
		/// <summary>
		/// Custom attribute Id
		/// </summary>
		[Required]
		[Min(1)]
		public int CustomAttributeId { get; set; }

		/// <summary>
		/// Custom attribute value Id
		/// </summary>
		[Required]
		[Min(1)]
		public int CustomAttributeValueId { get; set; }
	}
}
