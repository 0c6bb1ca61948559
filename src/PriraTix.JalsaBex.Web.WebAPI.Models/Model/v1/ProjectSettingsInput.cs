/*
 * ProjectSettings plus the ProjectId the settings apply to. The required check on ProjectId uses a
 * Resources message key.
 */
namespace PriraTix.JalsaBex.Web.WebAPI.Models.Model.v1
{
    using Properties;
    using System.ComponentModel.DataAnnotations;

    public class ProjectSettingsInput : ProjectSettings
    {
        [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "ProjectIdRequired")]
        [Key]
        public int ProjectId { get; set; }
    }
}
