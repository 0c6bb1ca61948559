/*
 * Adds the user's add-in settings, including defaults, to the v2 user detail.
 */
using PriraTix.JalsaBex.WebAPI.Models.Model.v2;

namespace PriraTix.JalsaBex.WebAPI.Models.Model.v3
{
    public class UserDetailWithAddinSettings : UserDetail
    {
        public UserAddinSettingsWithDefaults AddinSettings { get; set; }
    }
}
