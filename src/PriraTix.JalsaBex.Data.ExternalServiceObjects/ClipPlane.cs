using System.Runtime.Serialization;

namespace PriraTix.JalsaBex.Data.ExternalServiceObjects
{
    /// <summary>
    /// Only members marked [DataMember] are sent, so a new property needs the attribute.
    /// </summary>
    [DataContract(Name = "ClipPlane", Namespace = "http://JalsaBex.co/ExternalClientService/")]
    public class ClipPlane
    {
        [DataMember]
        public Point3D Location { get; set; }

        [DataMember]
        public Point3D Direction { get; set; }

        [DataMember]
        public double Distance { get; set; }

        [DataMember]
        public bool Enabled { get; set; }
    }
}
