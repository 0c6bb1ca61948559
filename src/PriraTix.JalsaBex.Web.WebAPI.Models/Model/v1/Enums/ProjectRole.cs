/*
 * Project roles with labels read from Resources. The values run Reader 0 < Editor 128 < Admin 255,
 * and Admin shares its number and resource key with HubRole.Admin.
 */
using System.ComponentModel.DataAnnotations;

namespace PriraTix.JalsaBex.Web.WebAPI.Models.Model.v1.Enums
{
    public enum ProjectRole
    {
        [Display(ResourceType = typeof(Properties.Resources), Name = "Role_Reader")]
        Reader = 0,

        [Display(ResourceType = typeof(Properties.Resources), Name = "Role_Editor")]
        Editor = 128,

        [Display(ResourceType = typeof(Properties.Resources), Name = "Role_Admin")]
        Admin = 255,
    }
}
