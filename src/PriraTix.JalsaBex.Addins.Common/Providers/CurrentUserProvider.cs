/*
 * Keeps the logged-in user in memory. A user counts as logged in exactly when a non-null model has
 * been set, so passing null to SetCurrentUserModel makes HasUserLoggedIn false again.
 */
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;

namespace PriraTix.JalsaBex.Addins.Common.Providers
{
    internal class CurrentUserProvider : ICurrentUserProvider
    {
        public bool HasUserLoggedIn() => this.CurrentUser != null;

        public UserApiModel CurrentUser { get; private set; }

        public UserApiModel GetCurrentUserModel()
        {
            return this.CurrentUser;
        }

        public void SetCurrentUserModel(UserApiModel userModel)
        {
            this.CurrentUser = userModel;
        }
    }
}
