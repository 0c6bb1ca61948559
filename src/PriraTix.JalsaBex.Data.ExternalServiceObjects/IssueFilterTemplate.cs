/*
 * Pairs an issue filter with its sort settings under an id, so the combination can be serialized
 * as one template.
 */
using System.Runtime.Serialization;
using PriraTix.JalsaBex.Communication.ExternalServiceInterfaces;

namespace PriraTix.JalsaBex.Data.ExternalServiceObjects
{
    [DataContract(
        Name = "IssueFilterTemplate",
        Namespace = "http://JalsaBex.co/ExternalClientService/IssueFilterTemplate")]
    public class IssueFilterTemplate : IIssueFilterTemplate
    {
        [DataMember]
        public int Id { get; set; }

        /// <summary>
        /// Both members are interface-typed, so the serializer must be able to resolve their
        /// concrete types.
        /// </summary>
        [DataMember]
        public IIssueFilter IssueFilter { get; set; }

        [DataMember]
        public IIssueSortInfos IssueSortInfos { get; set; }
    }
}
