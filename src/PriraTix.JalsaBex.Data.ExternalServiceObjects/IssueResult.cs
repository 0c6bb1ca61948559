/*
 * Wraps a single IssueOperationResult value so that it can be returned as a data contract.
 */
using System.Runtime.Serialization;
using PriraTix.JalsaBex.Communication.ExternalServiceInterfaces;

namespace PriraTix.JalsaBex.Data.ExternalServiceObjects
{
    [DataContract(Name = "IssueResult", Namespace = "http://JalsaBex.co/ExternalClientService/IssueResult")]
    public class IssueResult : IIssueResult
    {
        [DataMember]
        public IssueOperationResult IssueOperationResult { get; set; }
    }
}
