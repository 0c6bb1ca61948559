using System.Runtime.Serialization;

namespace PriraTix.JalsaBex.Data.ExternalServiceObjects
{
    /// <summary>
    /// Name and Namespace form the wire contract. FieldOfView is in degrees, FOV in radians, and
    /// OrthoWidth and OrthoHeight are half extents in metres.
    /// </summary>
    [DataContract(Name = "CameraInformation", Namespace = "http://JalsaBex.co/ExternalClientService/")]
    public class CameraInformation
    {
        [DataMember]
        public CameraViewType CameraViewType { get; set; }

        [DataMember]
        public Point3D Position { get; set; }

        [DataMember]
        public Point3D Direction { get; set; }

        [DataMember]
        public Point3D UpVector { get; set; }

        [DataMember]
        public double FieldOfView { get; set; }

        [DataMember]
        public double? FOV { get; set; }

        [DataMember]
        public double? OrthoHeight { get; set; }

        [DataMember]
        public double? OrthoWidth { get; set; }

        [DataMember]
        public double ViewToWorldScale { get; set; }
    }
}
