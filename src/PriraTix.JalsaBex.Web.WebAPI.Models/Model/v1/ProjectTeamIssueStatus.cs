/*
 * Pairs a project issue status id with a project team id, alongside its own Id. All three
 * properties are marked Key and Required, each with its own Resources message key.
 */
namespace PriraTix.JalsaBex.Web.WebAPI.Models.Model.v1
{
    using Properties;
    using System.ComponentModel.DataAnnotations;

    public class ProjectTeamIssueStatus
    {
        [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "ProjectTeamIssueStatusIdRequired")]
        [Key]
        public int Id { get; set; }

        [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "ProjectTeamIssueStatusStatusIdRequired")]
        [Key]
        public int ProjectIssueStatusId { get; set; }

        [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "ProjectTeamIssueStatusTeamIdRequired")]
        [Key]
        public int ProjectTeamId { get; set; }
    }
}
