/*
 * A team within a project: Id and ProjectId, both marked Key, and a Name. Each has a required
 * check whose message key comes from Resources. Unlike ProjectPhase and ProjectZone, it has no
 * Color.
 */
namespace PriraTix.JalsaBex.Web.WebAPI.Models.Model.v1
{
    using Interface;
    using Properties;
    using System.ComponentModel.DataAnnotations;

    public class ProjectTeam : IProjectIssueBase
    {
        [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "ProjectIssueIdRequired")]
        [Key]
        public int Id { get; set; }

        [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "ProjectIdRequired")]
        [Key]
        public int ProjectId { get; set; }

        [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "ProjectIssueNameRequired")]
        public string Name { get; set; }
    }
}
