using PriraTix.JalsaBex.WebAPI.Models.Properties;
using System.ComponentModel.DataAnnotations;

namespace PriraTix.JalsaBex.WebAPI.Models.Model.v2
{
	/// <summary>
	/// The status an issue is set to.
	/// </summary>
	public class ProjectTeamIssueStatus
	{
		/// <summary>
		/// Project team issue status ID
		/// </summary>
		[Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "ProjectTeamIssueStatusIdRequired")]
		[Key]
		public int Id { get; set; }

		/// <summary>
		/// Project team status issue ID
		/// </summary>
		[Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "ProjectTeamIssueStatusStatusIdRequired")]
		[Key]
		public int ProjectIssueStatusId { get; set; }

		/// <summary>
		/// Project team ID
		/// </summary>
		[Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "ProjectTeamIssueStatusTeamIdRequired")]
		[Key]
		public int ProjectTeamId { get; set; }
	}
}
