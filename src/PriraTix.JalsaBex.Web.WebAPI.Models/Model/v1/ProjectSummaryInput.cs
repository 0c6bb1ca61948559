/*
 * A project's Id and Name, both required with Resources-based messages. ProjectSummary derives
 * from this type, so the same checks also apply to that larger type.
 */
namespace PriraTix.JalsaBex.Web.WebAPI.Models.Model.v1
{
    using Properties;
    using System.ComponentModel.DataAnnotations;

    public class ProjectSummaryInput
    {
        [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "ProjectIdRequired")]
        [Key]
        public int Id { get; set; }

        [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "ProjectNameRequired")]
        public string Name { get; set; }
    }
}
