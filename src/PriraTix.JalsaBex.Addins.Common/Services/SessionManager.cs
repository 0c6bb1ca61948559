/*
 * Tracks whether the user is signed in and ends the session in two ways.
 * LogoutBecauseAuthenticationRequired ends it at once, but only while the user is marked
 * authenticated, so a second call does nothing. Logout shows the logout page and starts revoking
 * the refresh token. It then waits until the revocation finishes or
 * SkipWaitingForLogoutConfirmation is called, and ends the session in either case. EndSession
 * clears the credential cache, then raises LoggedOut and opens the sign-in page on the dispatcher
 * thread.
 */
using System.Windows.Threading;
using PriraTix.JalsaBex.Addins.Common.Authentication;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.PresentationUtils;
using PriraTix.JalsaBex.Addins.Common.Providers;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Addins.Common.Views;

namespace PriraTix.JalsaBex.Addins.Common.Services;

/// <summary>
/// Knows whether the user is signed in and ends the session: revokes the refresh token at the identity server,
/// forgets the tokens and the stored credential, raises <see cref="LoggedOut"/> and shows the sign-in page.
/// </summary>
public class SessionManager<TLoginViewModel> : ISessionManager where TLoginViewModel : ViewModel
{
    private readonly IPageNavigator pageNavigator;
    private readonly OauthCredentialCache credentialCache;
    private readonly IConfigurationProvider configurationProvider;
    private readonly Dispatcher dispatcher;
    /// <summary>
    /// Replaced on each Logout; completing it through SkipWaitingForLogoutConfirmation lets Logout
    /// stop waiting for the revocation.
    /// </summary>
    private TaskCompletionSource<bool> logoutConfirmation;
    private bool isAuthenticated;

    public SessionManager(IPageNavigator pageNavigator, OauthCredentialCache credentialCache,
                          IConfigurationProvider configurationProvider, Dispatcher dispatcher)
    {
        this.pageNavigator = pageNavigator;
        this.credentialCache = credentialCache;
        this.configurationProvider = configurationProvider;
        this.dispatcher = dispatcher;
    }

    public event EventHandler LoggedOut;

    public void SetIsAuthenticated(bool isAuthenticated)
    {
        this.isAuthenticated = isAuthenticated;
    }

    public Task LogoutBecauseAuthenticationRequired()
    {
        if (isAuthenticated)
        {
            EndSession();
        }

        return Task.CompletedTask;
    }

    public async Task Logout()
    {
        logoutConfirmation = new TaskCompletionSource<bool>();
        dispatcher.Invoke(() => pageNavigator.NavigateToPage<LogoutPage, LogoutViewModel>());
        try
        {
            var revocation = RevokeRefreshTokenAsync();
            // Whichever task finishes first lets Logout go on; if the user skipped, the revocation
            // keeps running and is not observed.
            await Task.WhenAny(revocation, logoutConfirmation.Task).ConfigureAwait(true);
            if (revocation.IsCompleted)
            {
                // Awaiting the finished task rethrows a revocation failure, and the finally block
                // still ends the session before the exception propagates.
                await revocation.ConfigureAwait(true);
            }
        }
        finally
        {
            EndSession();
        }
    }

    public void SkipWaitingForLogoutConfirmation()
    {
        // TrySetResult makes repeated calls harmless, and the null check covers calls made before
        // any Logout.
        logoutConfirmation?.TrySetResult(true);
    }

    private async Task RevokeRefreshTokenAsync()
    {
        // With no refresh token there is nothing to revoke, so the revocation task completes at
        // once.
        if (credentialCache.RefreshToken == null)
        {
            return;
        }

        var identityClient = new TokenIdentityClient(configurationProvider.ActiveEnvironment.BaseIdentityServerAddress, configurationProvider.OAuthClientId);
        await identityClient.RevokeTokenAsync(credentialCache.RefreshToken).ConfigureAwait(false);
    }

    private void EndSession()
    {
        // The flag and the cache are reset on the calling thread before the UI work is marshalled,
        // so LoggedOut handlers run after Clear.
        isAuthenticated = false;
        credentialCache.Clear();
        dispatcher.Invoke(() =>
        {
            LoggedOut?.Invoke(this, EventArgs.Empty);
            pageNavigator.NavigateToPage<LoginPage, TLoginViewModel>();
        });
    }
}
