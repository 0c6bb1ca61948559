using System.Runtime.Serialization;

namespace PriraTix.JalsaBex.Data.ExternalServiceObjects
{
    /// <summary>
    /// Name and Namespace are part of the wire contract; renaming either breaks existing peers.
    /// </summary>
    [DataContract(Name = "Clash", Namespace = "http://JalsaBex.co/ExternalClientService/")]
    public class Clash
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public int IssueViewpointId { get; set; }

        [DataMember]
        public string UniqueId { get; set; }

        [DataMember]
        public Point3D Position { get; set; }
    }
}
