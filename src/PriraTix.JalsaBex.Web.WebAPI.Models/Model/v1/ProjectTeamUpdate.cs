/*
 * Same shape as ProjectTeam, but its Required checks use the framework's default messages instead
 * of Resources keys.
 */
namespace PriraTix.JalsaBex.Web.WebAPI.Models.Model.v1
{
    using Interface;
    using System.ComponentModel.DataAnnotations;

    public class ProjectTeamUpdate:IProjectIssueBase
    {
        [Required]
        [Key]
        public int Id { get; set; }

        [Required]
        [Key]
        public int ProjectId { get; set; }

        [Required]
        public string Name { get; set; }
    }
}
