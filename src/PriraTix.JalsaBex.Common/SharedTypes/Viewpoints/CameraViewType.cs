namespace PriraTix.JalsaBex.Common.SharedTypes.Viewpoints
{
    /// <summary>
    /// The type of the camera.
    /// </summary>
    public enum CameraViewType
    {
        /// <summary>
        /// Undefined. This option allows the viewpoint to be restored in the default 3D viewer camera mode.
        /// </summary>
        Undefined = 0,
        /// <summary>
        /// Orthogonal (flat) camera view.
        /// </summary>
        Orthogonal = 1,
        /// <summary>
        /// Perspective camera view.
        /// </summary>
        Perspective = 2
    }
}
