/*
 * An orthogonal viewpoint camera. Shared viewpoint code reads its position, direction and up
 * vector through IGenericCameraInformation.
 */
using PriraTix.JalsaBex.Common.SharedTypes.Viewpoints;
using System.ComponentModel.DataAnnotations;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class OrthogonalCamera : IGenericCameraInformation
    {
        [Required]
        public Point3D CameraPosition { get; set; }

        [Required]
        public Point3D CameraDirection { get; set; }

        [Required]
        public Point3D CameraUpVector { get; set; }

        [Required]
        public double ViewToWorldScale { get; set; }

        public double? Height { get; set; }

        public double? Width { get; set; }

        IGenericPoint3D IGenericCameraInformation.Position => CameraPosition;

        IGenericPoint3D IGenericCameraInformation.Direction => CameraDirection;

        IGenericPoint3D IGenericCameraInformation.UpVector => CameraUpVector;

        /// <summary>
        /// An orthogonal camera has no field of view, so reads give null and writes are discarded.
        /// </summary>
        double? IGenericCameraInformation.FieldOfViewRadians
        {
            get => null;
            set { }
        }
    }
}
