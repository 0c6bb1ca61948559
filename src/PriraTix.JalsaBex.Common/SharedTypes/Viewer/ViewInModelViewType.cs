namespace PriraTix.JalsaBex.Common.SharedTypes.Viewer
{
    /// <summary>
    /// Enum with different view options.
    /// </summary>
    public enum ViewInModelViewType
    {
        /// <summary>
        /// UseOriginalViewType is 0, the value when no option is set.
        /// </summary>
        UseOriginalViewType = 0,
        AlwaysUseOrthogonalViewType = 1
    }
}
