/*
 * Sets an issue's confidentiality by team ids rather than by team objects.
 */
using System.Collections.Generic;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class IssueConfidentialityInput
    {
        public List<int> TeamIds { get; set; }
    }
}
