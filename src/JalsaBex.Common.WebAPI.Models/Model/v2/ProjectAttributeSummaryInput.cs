using JalsaBex.Common.WebAPI.Models.Model.v2.Common;
namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Project Attribute Summary Input
	/// </summary>
	public class ProjectAttributeSummaryInput : NamedItem
	{
	}
}
