using JalsaBex.Common.WebAPI.Models.Model.v2.Common;
namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Project Attribute Detail
	/// </summary>
	public class ProjectAttributeValueInput : ColoredNamedItem
	{
	}
}
