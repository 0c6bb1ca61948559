namespace JalsaBex.Common.WebAPI.Models.Model.v2.Enums
{
    /// <summary>
    /// Viewpoint Camera Types.
    /// </summary>
    public enum CameraViewType
    {
        /// <summary>
        ///     Undefined camera view type. Will use the default value for the viewer.
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// Orthogonal camera view type.
        /// </summary>
        Orthogonal,

        /// <summary>
        /// Perspective camera view type.
        /// </summary>
        Perspective
    }
}
