/*
 * Joins an issue filter and its sort settings under one id.
 */
namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
	public interface IIssueFilterTemplate
	{
		int Id { get; set; }
		IIssueFilter IssueFilter { get; set; }
		IIssueSortInfos IssueSortInfos { get; set; }
	}
}
