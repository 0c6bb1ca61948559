namespace PriraTix.JalsaBex.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Project Issue Phase
	/// </summary>
	public class ProjectPhase : ColoredNamedItemId
	{
	}
}
