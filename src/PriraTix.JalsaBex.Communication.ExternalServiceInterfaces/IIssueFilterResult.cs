/*
 * Carries the issues GetIssues returns alongside a total issue count.
 */
using System.Collections.Generic;

namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
	public interface IIssueFilterResult
	{
		ICollection<IIssue> Issues { get; set; }
		int TotalProjectIssues { get; set; }
	}
}
