/*
 * Hub roles with labels read from Resources. Guest is 0 and Admin is 255, the same number and key
 * as ProjectRole.Admin.
 */
using System.ComponentModel.DataAnnotations;

namespace PriraTix.JalsaBex.Web.WebAPI.Models.Model.v1.Enums
{
    public enum HubRole
    {
        [Display(ResourceType = typeof(Properties.Resources), Name = "Role_Guest")]
        Guest = 0,

        [Display(ResourceType = typeof(Properties.Resources), Name = "Role_Admin")]
        Admin = 255,
    }
}
