using System.Runtime.Serialization;

namespace PriraTix.JalsaBex.Data.ExternalServiceObjects
{
    [DataContract(Name = "Point3D", Namespace = "http://JalsaBex.co/ExternalClientService/")]
    public class Point3D
    {
        public Point3D()
        {
        }

        public Point3D(double? x, double? y, double? z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        [DataMember]
        public double? X { get; set; }

        [DataMember]
        public double? Y { get; set; }

        [DataMember]
        public double? Z { get; set; }

        public bool IsEmpty => X == null && Y == null && Z == null;

        public bool IsZero => X == 0 && Y == 0 && Z == 0;

        public static Point3D operator *(Point3D point, double factor) => new Point3D(point.X * factor, point.Y * factor, point.Z * factor);
    }
}
