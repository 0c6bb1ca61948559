namespace JalsaBex.Common.WebAPI.Models.Model.v2.Enums
{
    /// <summary>
    /// Location type of camera in model.
    /// </summary>
    public enum ViewInModelCameraLocationType
    {
        /// <summary>
        /// UseSavedCamera.
        /// </summary>
        UseSavedCamera = 0,

        /// <summary>
        /// ZoomToRelatedElements.
        /// </summary>
        ZoomToRelatedElements,

        /// <summary>
        /// Alias of UseSavedCamera, value 0. Aliases share values, so a switch cannot list both
        /// names as separate cases.
        /// </summary>
        AroundModelIssuesAndSiteElements = UseSavedCamera,

        /// <summary>
        /// Alias of ZoomToRelatedElements, value 1.
        /// </summary>
        AroundModelIssuesRelatedElements = ZoomToRelatedElements,
        /// <summary>
        /// Also value 1, so three names map to the same member.
        /// </summary>
        SelectedElements = ZoomToRelatedElements
    }
}
