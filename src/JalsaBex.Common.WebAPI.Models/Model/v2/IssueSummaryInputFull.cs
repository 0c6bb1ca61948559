using JalsaBex.Common.WebAPI.Models.Model.v2.Enums;
using System.Collections.Generic;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Issue input
	/// </summary>
	public class IssueSummaryInputFull : IssueSummaryInput
	{
		/// <summary>
		/// Source type where the issue creation come from.
		/// </summary>
		public IssueCreationSource Source { get; set; }

		/// <summary>
		/// Flag telling if the found issues with a viewpoint UniqueId should be overwritten even if it's the same issue Id
		/// </summary>
		public bool UpdateIssuesWithViewUniqueId { get; set; }

		/// <summary>
		/// Viewpoints associated with the issue
		/// </summary>
		public List<ViewpointInput> Viewpoints { get; set; }
	}
}
