/*
 * Lists the team ids and user ids notified about an issue.
 */
using System.Collections.Generic;

namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
	public interface IIssueNotificationList
	{
		IEnumerable<int> TeamIds { get; set; }
		IEnumerable<int> UserIds { get; set; }
	}
}
