/*
 * Team update request identified by team id and project id, with a required name.
 */
using System.ComponentModel.DataAnnotations;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class ProjectTeamUpdate
    {
        [Key]
        [Required]
        public int Id { get; set; }

        [Key]
        [Required]
        public int ProjectId { get; set; }

        [Required]
        public string Name { get; set; }
    }
}
