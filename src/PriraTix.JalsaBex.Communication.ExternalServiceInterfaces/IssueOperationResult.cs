/*
 * Outcomes of an issue operation, numbered from 1, so the default value 0 matches no member;
 * values 4 to 6 name why nothing happened.
 */
namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
    public enum IssueOperationResult
    {
        Created = 1,
        Updated = 2,
        CreatedWithMergedClashes = 3,
        NothingBecauseIsArchived = 4,
        NothingBecauseNotAuthorized = 5,
        NothingBecauseSkippingClosedIssueCreation = 6
    }
}
