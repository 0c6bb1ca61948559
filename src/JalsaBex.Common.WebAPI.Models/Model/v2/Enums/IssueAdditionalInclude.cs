namespace JalsaBex.Common.WebAPI.Models.Model.v2.Enums
{
    /// <summary>
    /// Include option for issues
    /// </summary>
    public enum IssueAdditionalInclude
    {
        /// <summary>
        /// Will include Issue viewpoints.
        /// </summary>
        Viewpoints,

        /// <summary>
        /// Will include the clash group associated to Issue.
        /// </summary>
        ClashGroup,

        /// <summary>
        /// Values are implicit from 0, so adding a member anywhere but the end renumbers the
        /// members after it.
        /// </summary>
        IssueType,

        Attachments,
    }
}
