/*
 * Wraps the operation result of CreateOrUpdateIssueHavingClashes.
 */
namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
	public interface IIssueResult
	{
		IssueOperationResult IssueOperationResult { get; set; }
	}
}
