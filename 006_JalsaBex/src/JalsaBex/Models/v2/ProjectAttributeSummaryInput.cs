namespace PriraTix.JalsaBex.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Project Attribute Summary Input
	/// </summary>
	public class ProjectAttributeSummaryInput : NamedItem
	{
	}
}
