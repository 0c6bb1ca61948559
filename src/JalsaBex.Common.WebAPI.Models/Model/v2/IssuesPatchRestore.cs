using System.Collections.Generic;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Issues archive restore
	/// </summary>
	public class IssuesPatchRestore : IssuePatchRestore
	{
		/// <summary>
		/// Issue Ids
		/// </summary>
		public List<int> IssueIds { get; set; }
	}
}
