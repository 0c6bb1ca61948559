namespace JalsaBex.Common.WebAPI.Models.Model.v2.Enums
{
    /// <summary>
    /// Location type of SectionBox in Model.
    /// </summary>
    public enum ViewInModelSectionBoxLocationType
    {
        /// <summary>
        /// UseSavedSectionBoxOrPlan.
        /// </summary>
        UseSavedSectionBoxOrPlan = 0,

        /// <summary>
        /// ForceSectionBoxAroundSelectedElement.
        /// </summary>
        ForceSectionBoxAroundSelectedElement,

        /// <summary>
        /// Alias of UseSavedSectionBoxOrPlan, value 0.
        /// </summary>
        AroundModelIssuesAndSiteElements = UseSavedSectionBoxOrPlan,

        /// <summary>
        /// AroundSelectedElements and RelatedElements both equal
        /// ForceSectionBoxAroundSelectedElement (1).
        /// </summary>
        AroundSelectedElements = ForceSectionBoxAroundSelectedElement,
        /// <summary>
        /// Second alias of value 0, so parsing either name yields the same member.
        /// </summary>
        SavedWithViewpoint = UseSavedSectionBoxOrPlan,
        RelatedElements = ForceSectionBoxAroundSelectedElement
    }
}
