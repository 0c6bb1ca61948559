using JalsaBex.Common.WebAPI.Models.Model.v2.Common;
namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Project Issue Type
	/// </summary>
	public class ProjectIssueType : ColoredNamedItemId
	{
	}
}
