using JalsaBex.Common.WebAPI.Models.Model.v2.Common;
namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Project Issue Phase
	/// </summary>
	public class ProjectPhase : ColoredNamedItemId
	{
	}
}
