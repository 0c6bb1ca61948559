namespace PriraTix.JalsaBex.Data.ExternalServiceObjects
{
    public enum CameraViewType
    {
        Undefined = 0,
        Orthographic = 1,
        Perspective = 2,
        /// <summary>
        /// Lowercase aliases give the same values, so those names parse too.
        /// </summary>
        isometric = Orthographic,
        perspective = Perspective
    }
}
