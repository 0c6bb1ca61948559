/*
 * Describes a single property change as a data contract, with the old and new values carried as
 * strings whatever the property's real type.
 */
using System.Runtime.Serialization;
using PriraTix.JalsaBex.Communication.ExternalServiceInterfaces;

namespace PriraTix.JalsaBex.Data.ExternalServiceObjects
{
    /// <summary>
    /// This contract namespace has no date segment, and serialized payloads must match it exactly.
    /// </summary>
    [DataContract(Name = "Change", Namespace = "http://JalsaBex.co/ExternalClientService")]
    public class Change : IChange
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string OldValue { get; set; }

        [DataMember]
        public string NewValue { get; set; }

        [DataMember]
        public string Property { get; set; }

        [DataMember]
        public string Type { get; set; }
    }
}
