namespace PriraTix.JalsaBex.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Project Issue Type
	/// </summary>
	public class ProjectIssueType : ColoredNamedItemId
	{
	}
}
