namespace PriraTix.JalsaBex.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Project Team
	/// </summary>
	public class ProjectTeam : NamedItemId
	{
	}
}
