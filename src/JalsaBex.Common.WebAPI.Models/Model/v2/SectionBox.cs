/*
 * A section box given by its center, rotation and size, each a required Point3D.
 */
using System.ComponentModel.DataAnnotations;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class SectionBox
    {
        [Required]
        public Point3D Center { get; set; }

        [Required]
        public Point3D Rotation { get; set; }

        [Required]
        public Point3D Size { get; set; }
    }
}
