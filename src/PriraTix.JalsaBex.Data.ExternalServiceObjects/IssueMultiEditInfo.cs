/*
 * Carries the values to apply when editing several issues at once. Each scalar is nullable, so an
 * unset value stays distinct from 0 or a default date.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using PriraTix.JalsaBex.Communication.ExternalServiceInterfaces;

namespace PriraTix.JalsaBex.Data.ExternalServiceObjects
{
    /// <summary>
    /// IsReference makes the serializer preserve object identity through reference ids. Because no
    /// Name or Namespace is given, the contract uses names derived from the class and its CLR
    /// namespace.
    /// </summary>
    [DataContract(IsReference = true)]
    public class IssueMultiEditInfo : IIssueMultiEditInfo
    {
        [DataMember]
        public int? AssignedToUserId { get; set; }

        [DataMember]
        public string Group { get; set; }

        /// <summary>
        /// Labels and Teams are not initialized and stay null unless set.
        /// </summary>
        [DataMember]
        public IEnumerable<int> Labels { get; set; }

        [DataMember]
        public int? PriorityId { get; set; }

        [DataMember]
        public int? ProjectPhaseId { get; set; }

        [DataMember]
        public int? ProjectZoneId { get; set; }

        [DataMember]
        public int? StatusId { get; set; }

        [DataMember]
        public IEnumerable<int> Teams { get; set; }

        [DataMember]
        public int? TypeId { get; set; }

        [DataMember]
        public DateTime? DueDate { get; set; }
    }
}
