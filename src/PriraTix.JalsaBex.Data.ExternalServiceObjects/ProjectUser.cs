using System.Runtime.Serialization;
using PriraTix.JalsaBex.Common.SharedTypes.Projects;
using PriraTix.JalsaBex.Communication.ExternalServiceInterfaces;

namespace PriraTix.JalsaBex.Data.ExternalServiceObjects
{
    [DataContract(Name = "ProjectUser", Namespace = "http://JalsaBex.co/ExternalClientService/")]
    public class ProjectUser : IProjectUser
    {
        [DataMember]
        public User User { get; set; }

        [DataMember]
        public ProjectRole Role { get; set; }

        /// <inheritdoc />
        UserRole IProjectUser.Role
        {
            get => (UserRole)Role;
            set => Role = (ProjectRole)value;
        }

        [DataMember]
        public int? DefaultIssueFilterTemplateId { get; set; }
    }
}
