namespace JalsaBex.Common.WebAPI.Models.Model.v2.Enums
{
    /// <summary>
    /// View type of view in Model.
    /// </summary>
    public enum ViewInModelViewType
    {
        /// <summary>
        /// UseOriginalViewType.
        /// </summary>
        UseOriginalViewType = 0,

        /// <summary>
        /// AlwaysUseOrthogonalViewType.
        /// </summary>
        AlwaysUseOrthogonalViewType,

        /// <summary>
        /// Perspective is value 0, the same as UseOriginalViewType.
        /// </summary>
        Perspective = UseOriginalViewType,

        /// <summary>
        /// Orthogonal is value 1, the same as AlwaysUseOrthogonalViewType.
        /// </summary>
        Orthogonal = AlwaysUseOrthogonalViewType
    }
}
