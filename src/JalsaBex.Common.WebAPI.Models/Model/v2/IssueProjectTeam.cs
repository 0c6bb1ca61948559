namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Issue project team
	/// </summary>
	public class IssueProjectTeam
	{
		/// <summary>
		/// Team
		/// </summary>
		public ProjectTeam Team { get; set; }
	}
}
