/*
 * Gets and sets the current user's model and reports whether a user is logged in.
 */
using PriraTix.JalsaBex.Addins.Common.Models;

namespace PriraTix.JalsaBex.Addins.Common.Interfaces;

public interface ICurrentUserProvider
{
    bool HasUserLoggedIn();

    UserApiModel GetCurrentUserModel();
    void SetCurrentUserModel(UserApiModel userModel);

    UserApiModel CurrentUser { get; }

}
