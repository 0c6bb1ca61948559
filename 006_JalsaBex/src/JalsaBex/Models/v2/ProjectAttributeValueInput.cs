namespace PriraTix.JalsaBex.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Project Attribute Detail
	/// </summary>
	public class ProjectAttributeValueInput : ColoredNamedItem
	{
	}
}
