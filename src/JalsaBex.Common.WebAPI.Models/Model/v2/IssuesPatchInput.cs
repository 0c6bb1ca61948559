using JalsaBex.Common.WebAPI.Models.Common;
using JalsaBex.Common.WebAPI.Models.Properties;
using Marvin.JsonPatch.Operations;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Issues patch input
	/// </summary>
	public class IssuesPatchInput
	{
		/// <summary>
		/// Issue Ids
		/// </summary>
		[Required]
		[MaxLength(250, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "MultiEdit_MaxIssuesCountReached")]
		public int[] IssueIds { get; set; }

		/// <summary>
		/// List of patch operations to apply to the issues.
		/// </summary>
		[Required]
		public List<Operation<IssuesMultiEditInfoPatch>> Operations { get; set; }
	}
}
