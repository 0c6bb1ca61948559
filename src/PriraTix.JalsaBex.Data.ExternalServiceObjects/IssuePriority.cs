using System.Runtime.Serialization;
using PriraTix.JalsaBex.Communication.ExternalServiceInterfaces;

namespace PriraTix.JalsaBex.Data.ExternalServiceObjects
{
    [DataContract(Name = "ProjectIssuePriority", Namespace = "http://JalsaBex.co/ExternalClientService/")]
    public class IssuePriority : IProjectIssuePriority
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public int Order { get; set; }

        [DataMember]
        public string Color { get; set; }
    }
}
