using JalsaBex.Common.WebAPI.Models.Model.v2.Common;
namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Project Issue Type Input
	/// </summary>
	public class ProjectIssueTypeInput : ColoredNamedItem
	{
	}
}
