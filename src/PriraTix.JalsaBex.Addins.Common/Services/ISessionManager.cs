using System.Threading.Tasks;

namespace PriraTix.JalsaBex.Addins.Common.Services;

public interface ISessionManager
{
    void SetIsAuthenticated(bool isAuthenticated);

    event EventHandler LoggedOut;

    /// <summary>
    /// Can be called after missing email hub key is set after a 401, in this case do not show again the wrong credentials modal.
    /// </summary>
    Task LogoutBecauseAuthenticationRequired();

    /// <summary>
    /// The user needs to confirm logout, the session manager cannot call the LoggedOut event until this method is called.
    /// </summary>
    Task Logout();

    /// <summary>
    /// This lets LoggedOut be raised without the user confirmation that Logout otherwise has to
    /// wait for.
    /// </summary>
    void SkipWaitingForLogoutConfirmation();
}
