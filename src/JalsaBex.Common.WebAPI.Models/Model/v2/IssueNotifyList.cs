/*
 * Users and teams to notify about an issue, as full summaries.
 */
using System.Collections.Generic;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class IssueNotifyList
    {
        public List<UserSummary> UsersToNotify { get; set; }

        public List<IssueProjectTeam> TeamsToNotify { get; set; }
    }
}
