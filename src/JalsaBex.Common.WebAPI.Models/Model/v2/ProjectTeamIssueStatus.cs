/*
 * Links a project issue status to a project team, keyed by its own id plus both referenced ids.
 */
using System.ComponentModel.DataAnnotations;
using JalsaBex.Common.WebAPI.Models.Properties;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class ProjectTeamIssueStatus
    {
        /// <summary>
        /// Each key part names its own Resources string, which becomes the validation message when
        /// Required fails.
        /// </summary>
        [Key]
        [Required(ErrorMessageResourceType = typeof(Resources),
            ErrorMessageResourceName = nameof(Resources.ProjectTeamIssueStatusIdRequired))]
        public int Id { get; set; }

        [Key]
        [Required(ErrorMessageResourceType = typeof(Resources),
            ErrorMessageResourceName = nameof(Resources.ProjectTeamIssueStatusStatusIdRequired))]
        public int ProjectIssueStatusId { get; set; }

        [Key]
        [Required(ErrorMessageResourceType = typeof(Resources),
            ErrorMessageResourceName = nameof(Resources.ProjectTeamIssueStatusTeamIdRequired))]
        public int ProjectTeamId { get; set; }
    }
}
