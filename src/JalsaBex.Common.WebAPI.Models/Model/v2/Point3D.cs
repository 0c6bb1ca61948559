/*
 * A 3D point with nullable coordinates, used for cameras, clipping planes, section boxes and
 * pinpoints. The Required checks reject a null coordinate during validation.
 */
using PriraTix.JalsaBex.Common.SharedTypes.Viewpoints;
using System.ComponentModel.DataAnnotations;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class Point3D : IGenericPoint3D
    {
        /// <summary>
        /// A shared instance with all coordinates null, so it fails the Required checks; its
        /// setters are public, so changing it changes it for every holder.
        /// </summary>
        public static readonly Point3D Empty = new Point3D();

        [Required]
        public double? X { get; set; }

        [Required]
        public double? Y { get; set; }

        [Required]
        public double? Z { get; set; }

        public Point3D()
        {
        }

        public Point3D(double? x, double? y, double? z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>
        /// Compares the coordinates pair by pair, and null matches only null. For example (1, null,
        /// 2) equals (1, null, 2) but not (1, 0, 2). The other point must not be null.
        /// </summary>
        protected bool Equals(Point3D other)
        {
            return X.Equals(other.X) && Y.Equals(other.Y) && Z.Equals(other.Z);
        }
    }
}
