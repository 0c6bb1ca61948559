namespace PriraTix.JalsaBex.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Project Issue Type Input
	/// </summary>
	public class ProjectIssueTypeInput : ColoredNamedItem
	{
	}
}
