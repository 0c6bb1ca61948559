using JalsaBex.Common.WebAPI.Models.Model.v2.Common;
using System.Collections.Generic;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Project Issue Status
	/// </summary>
	public class ProjectIssueStatus : ColoredNamedItemId
	{
		/// <summary>
		/// Teams allowed to set the issue to this status. Empty means all users can set it.
		/// </summary>
		public List<ProjectTeam> TeamsAllowedForStatus { get; set; }
	}
}
