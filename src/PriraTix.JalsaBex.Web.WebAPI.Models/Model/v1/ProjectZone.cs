/*
 * A zone within a project, shaped and validated like ProjectPhase. Id and ProjectId are marked
 * Key, and Name and Color are required with Resources-based messages.
 */
namespace PriraTix.JalsaBex.Web.WebAPI.Models.Model.v1
{
    using Interface;
    using Properties;
    using System.ComponentModel.DataAnnotations;

    public class ProjectZone : IProjectIssueBase
    {
        [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "ProjectIssueIdRequired")]
        [Key]
        public int Id { get; set; }

        [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "ProjectIdRequired")]
        [Key]
        public int ProjectId { get; set; }

        [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "ProjectIssueNameRequired")]
        public string Name { get; set; }

        /// <summary>
        /// Accepts # followed by exactly 3 or 6 hex digits in either case. For example, #0f0 and
        /// #00FF00 pass, while #00FF0 and 00FF00 fail.
        /// </summary>
        [Required]
        [RegularExpression(@"^#([A-Fa-f0-9]{6}|[A-Fa-f0-9]{3})$", ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "ProjectIssueColorFormat")]
        public string Color { get; set; }
    }
}
