/*
 * Lists outcomes of turning a clash into an issue: created, updated, merged, three skip reasons,
 * two failures.
 */
namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public enum ClashToIssueOperationResult
    {
        /// <summary>
        /// Numbering starts at 1, so a default zero matches no member.
        /// </summary>
        Created = 1,
        Updated = 2,
        CreatedWithMergedClashes = 3,
        NothingBecauseIsArchived = 4,
        NothingBecauseNotAuthorized = 5,
        NothingBecauseSkippingClosedIssueCreation = 6,
        FailedBecauseOfException = 7,
        FailedBecauseOfIssueLimitReached = 8
    }
}
