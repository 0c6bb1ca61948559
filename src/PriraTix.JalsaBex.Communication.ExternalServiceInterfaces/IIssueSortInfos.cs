/*
 * Chooses the field and direction GetIssues uses to sort issues.
 */
namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
	public interface IIssueSortInfos
	{
		SortByDirection SortDirection { get; set; }
		SortByField SortField { get; set; }
	}
}
