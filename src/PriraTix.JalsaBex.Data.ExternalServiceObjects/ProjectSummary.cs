using System;
using System.Runtime.Serialization;
using PriraTix.JalsaBex.Common.SharedTypes.Projects;
using PriraTix.JalsaBex.Communication.ExternalServiceInterfaces;

namespace PriraTix.JalsaBex.Data.ExternalServiceObjects
{
    [DataContract(Name = "ProjectSummary", Namespace = "http://JalsaBex.co/ExternalClientService/2015/11/Project")]
    public class ProjectSummary : IProjectSummary
    {
        /// <inheritdoc />
        [DataMember]
        public int Id { get; set; }

        /// <inheritdoc />
        [DataMember]
        public string Name { get; set; }

        /// <inheritdoc />
        /// <summary>
        /// Role of the current user in the project.
        /// </summary>
        [DataMember]
        public HubProjectRole Role { get; set; }

        /// <inheritdoc />
        [Obsolete("2018-03-01: Use ProjectUser.Role instead.")]
        UserRole IProjectSummary.Role
        {
            get => (UserRole)Role;
            set => Role = (HubProjectRole)value;
        }

        /// <inheritdoc />
        [DataMember]
        public IProjectUser ProjectUser { get; set; }

        /// <summary>
        /// Lifecycle status of the project.
        /// </summary>
        [DataMember]
        public ProjectStatus ProjectStatus { get; set; }
    }
}
