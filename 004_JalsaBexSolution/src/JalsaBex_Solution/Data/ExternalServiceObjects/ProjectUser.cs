using System.Runtime.Serialization;
using PriraTix.JalsaBex.Common.SharedTypes.Projects;

namespace PriraTix.JalsaBex.Data.ExternalServiceObjects
{
    [DataContract(Name = "ProjectUser", Namespace = "http://JalsaBex.co/ExternalClientService/")]
    public class ProjectUser
    {
        [DataMember]
        public User User { get; set; }

        [DataMember]
        public ProjectRole Role { get; set; }

        [DataMember]
        public int? DefaultIssueFilterTemplateId { get; set; }
    }
}
