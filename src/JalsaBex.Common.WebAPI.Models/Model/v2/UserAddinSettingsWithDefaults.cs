/*
 * Returns a user's add-in settings together with the default settings.
 */
namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class UserAddinSettingsWithDefaults
    {
        public UserAddinSettings UserSettings { get; set; }

        public UserAddinSettings DefaultSettings { get; set; }
    }
}
