using System.Runtime.Serialization;

namespace PriraTix.JalsaBex.Data.ExternalServiceObjects
{
    [DataContract(Name = "SectionBox", Namespace = "http://JalsaBex.co/ExternalClientService/")]
    public class SectionBox
    {
        [DataMember]
        public Point3D Center { get; set; }

        [DataMember]
        public Point3D Rotation { get; set; }

        [DataMember]
        public Point3D Size { get; set; }
    }
}
