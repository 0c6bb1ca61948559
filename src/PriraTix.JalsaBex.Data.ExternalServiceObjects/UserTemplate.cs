/*
 * Stores a named, optionally shared user template that wraps an issue filter template.
 */
using System.Runtime.Serialization;
using PriraTix.JalsaBex.Communication.ExternalServiceInterfaces;

namespace PriraTix.JalsaBex.Data.ExternalServiceObjects
{
    [DataContract(
        Name = "UserTemplate",
        Namespace = "http://JalsaBex.co/ExternalClientService/UserTemplate")]
    public class UserTemplate : IUserTemplate
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string Name { get; set; }
        
        /// <summary>
        /// This member is interface-typed, so its concrete type must be resolvable by the
        /// serializer.
        /// </summary>
        [DataMember]
        public IIssueFilterTemplate IssueFilterTemplate { get; set; }

        /// <summary>
        /// IsShared is a plain flag, and sharing is not enforced here.
        /// </summary>
        [DataMember]
        public bool IsShared { get; set; }
    }
}
