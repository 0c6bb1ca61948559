namespace PriraTix.JalsaBex.Common.SharedTypes.Viewer
{
    /// <summary>
    /// Enum with different clip plane options.
    /// </summary>
    public enum ViewInModelSectionBoxLocationType
    {
        /// <summary>
        /// UseSavedSectionBoxOrPlan is 0, the value when no option is set.
        /// </summary>
        UseSavedSectionBoxOrPlan = 0,
        ForceSectionBoxAroundSelectedElement = 1,
    }
}
