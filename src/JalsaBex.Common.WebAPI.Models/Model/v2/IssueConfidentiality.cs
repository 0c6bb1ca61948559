/*
 * The project teams of an issue's confidentiality, as full team objects.
 */
using System.Collections.Generic;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class IssueConfidentiality
    {
        public List<IssueProjectTeam> Teams { get; set; }
    }
}
