namespace PriraTix.JalsaBex.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Project Summary Input
	/// </summary>
	public class ProjectSummaryInput : NamedItem
	{
	}
}
