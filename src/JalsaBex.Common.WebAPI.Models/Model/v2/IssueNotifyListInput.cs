/*
 * Users and teams to notify, given by integer id instead of summary.
 */
using System.Collections.Generic;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class IssueNotifyListInput
    {
        public List<int> UsersToNotify { get; set; }

        public List<int> TeamsToNotify { get; set; }
    }
}
