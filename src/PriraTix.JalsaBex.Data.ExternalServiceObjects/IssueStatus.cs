using System.Runtime.Serialization;
using PriraTix.JalsaBex.Communication.ExternalServiceInterfaces;

namespace PriraTix.JalsaBex.Data.ExternalServiceObjects
{
    [DataContract(Name = "ProjectIssueStatus", Namespace = "http://JalsaBex.co/ExternalClientService/")]
    public class IssueStatus : IProjectIssueStatus
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public bool HasAccess { get; set; }

        [DataMember]
        public string Color { get; set; }
    }
}
