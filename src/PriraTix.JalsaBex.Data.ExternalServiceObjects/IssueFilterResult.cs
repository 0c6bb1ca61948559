/*
 * Returns the issues that match a filter, together with a project-wide issue count, as a data
 * contract.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using PriraTix.JalsaBex.Communication.ExternalServiceInterfaces;

namespace PriraTix.JalsaBex.Data.ExternalServiceObjects
{
    [DataContract(Name = "IssueFilterResult", Namespace = "http://JalsaBex.co/ExternalClientService/2015/11/IssueFilterResult")]
    public class IssueFilterResult : IIssueFilterResult
    {
        public IssueFilterResult()
        {
            // Issues starts as an empty list so code can add to it at once. Deserialization skips
            // this constructor, so a payload without Issues leaves it null.
            Issues = new List<IIssue>();
        }

        /// <summary>
        /// Gets or sets the issues that match the issue filter
        /// </summary>
        [DataMember]
        public ICollection<IIssue> Issues { get; set; }

        /// <summary>
        /// This count is set independently and is not derived from Issues.Count.
        /// </summary>
        [DataMember]
        public int TotalProjectIssues { get; set; }
    }
}
