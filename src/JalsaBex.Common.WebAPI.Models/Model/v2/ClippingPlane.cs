/*
 * A clipping plane given by a point on it and a direction; both are required Point3D values.
 */
using System.ComponentModel.DataAnnotations;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class ClippingPlane
    {
        [Required]
        public Point3D Location { get; set; }

        [Required]
        public Point3D Direction { get; set; }
    }
}
