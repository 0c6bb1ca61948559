namespace PriraTix.JalsaBex.Common.SharedTypes.Viewpoints
{
    /// <summary>
    /// Generic representation of camera information.
    /// </summary>
    public interface IGenericCameraInformation
    {
        /// <summary>
        /// Information about the position of the camera.
        /// </summary>
        IGenericPoint3D Position { get; }

        /// <summary>
        /// Information about the direction where the camera is looking.
        /// </summary>
        IGenericPoint3D Direction { get; }

        /// <summary>
        /// Information about the direction that is to be considered "up".
        /// </summary>
        IGenericPoint3D UpVector { get; }

        /// <summary>
        /// Information about the opening angle of the camera, measured in radians.
        /// </summary>
        double? FieldOfViewRadians { get; set; }
    }
}
