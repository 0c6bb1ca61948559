/*
 * Carries one attachment's id, name, size and URL as a data contract for serialization. The class
 * has no logic, and every property is a serialized DataMember.
 */
using System.Runtime.Serialization;
using PriraTix.JalsaBex.Communication.ExternalServiceInterfaces;

namespace PriraTix.JalsaBex.Data.ExternalServiceObjects
{
    [DataContract(Name = "Attachment", Namespace = "http://JalsaBex.co/ExternalClientService/2017/09")]
    public class Attachment : IAttachment
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public long Size { get; set; }

        [DataMember]
        public string Url { get; set; }
    }
}
