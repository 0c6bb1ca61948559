namespace PriraTix.JalsaBex.Common.SharedTypes.Viewer
{
    /// <summary>
    /// Enum with different camera location options.
    /// </summary>
    public enum ViewInModelCameraLocationType
    {
        /// <summary>
        /// UseSavedCamera is 0, the value when no option is set.
        /// </summary>
        UseSavedCamera = 0,
        ZoomToRelatedElements = 1
    }
}
