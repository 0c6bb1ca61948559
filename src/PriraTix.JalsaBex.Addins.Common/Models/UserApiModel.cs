/*
 * Copies the signed-in user's identity fields from the Web API detail. When the detail also
 * carries add-in settings, it copies the user's and the default settings too.
 */
using JalsaBex.Common.WebAPI.Models.Model.v2;
using JalsaBex.Common.WebAPI.Models.Model.v3;

namespace PriraTix.JalsaBex.Addins.Common.Models;

/// <summary>
/// The signed-in user as the Web API describes it, with the add-in settings of the current add-in.
/// </summary>
public class UserApiModel
{
    public UserApiModel(UserDetail user)
    {
        Id = user.Id;
        Username = user.UserName;
        Email = user.Email;
        FirstName = user.FirstName;
        LastName = user.LastName;

        // For a plain UserDetail both settings stay null. They also stay null when AddinSettings
        // itself is null.
        if (user is UserDetailWithAddinSettings withAddinSettings)
        {
            UserAddinSettings = withAddinSettings.AddinSettings?.UserSettings;
            DefaultUserAddinSettings = withAddinSettings.AddinSettings?.DefaultSettings;
        }
    }

    public int Id { get; }

    public string Username { get; }

    public string Email { get; }

    public string FirstName { get; }

    public string LastName { get; }

    public UserAddinSettings UserAddinSettings { get; set; }

    public UserAddinSettings DefaultUserAddinSettings { get; }
}
