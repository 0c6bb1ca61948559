namespace JalsaBex.Common.WebAPI.Models.Model.v2.Enums
{
    /// <summary>
    /// Status of an Issue Creation Operation
    /// </summary>
    public enum IssueCreationOperationResult
    {
        /// <summary>
        /// Default value, only used when operation are not finished.
        /// </summary>
        None,

        /// <summary>
        /// Issue created successfully.
        /// </summary>
        Created,

        /// <summary>
        /// Issue update successfully.
        /// </summary>
        Updated,

        /// <summary>
        /// Issue created successfully, but with some clashes moved due to creation
        /// to avoid ambiguous links in clash tests.
        /// </summary>
        CreatedWithMergedClashes,

        /// <summary>
        /// Issue creation aborted due to the issue being archived. Archived issues need to be restored before being modified.
        /// </summary>
        NothingBecauseIsArchived,

        /// <summary>
        /// Issue creation aborted because of invalid privileges.
        /// </summary>
        NothingBecauseNotAuthorized,

        /// <summary>
        /// Issue creation skipped because issue is closed and the source is not allowed to inject closed clashes.
        /// </summary>
        NothingBecauseSkippingClosedIssueCreation,

        /// <summary>
        /// Issue created successfully, but without viewpoints and clashes.
        /// </summary>
        CreatedWithGroupViewpointAndFirstClash = 9
    }
}
