/*
 * Groups the changes made to one issue by one author at one time into a serializable changeset
 * record. It holds no logic of its own.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using PriraTix.JalsaBex.Communication.ExternalServiceInterfaces;

namespace PriraTix.JalsaBex.Data.ExternalServiceObjects
{
    /// <summary>
    /// The contract name is "Changeset", which differs in case from the class name, and the
    /// namespace ends with a slash; peers match on these exact strings.
    /// </summary>
    [DataContract(Name = "Changeset", Namespace = "http://JalsaBex.co/ExternalClientService/")]
    public class ChangeSet : IChangeSet
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public int IssueId { get; set; }

        /// <summary>
        /// Author and Changes are interface-typed, so serializing them depends on the concrete
        /// types being known to the serializer.
        /// </summary>
        [DataMember]
        public IUser Author { get; set; }

        [DataMember]
        public DateTime CreationDate { get; set; }

        [DataMember]
        public ChangeType ChangeType { get; set; }

        [DataMember]
        public IList<IChange> Changes { get; set; }

        /// <summary>
        /// HasChanges is stored separately from Changes, and nothing here keeps the two consistent.
        /// </summary>
        [DataMember]
        public bool HasChanges { get; set; }
    }
}
