using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Providers;
using PriraTix.JalsaBex.Addins.Common.Utils;
using PriraTix.JalsaBex.Data.Exceptions;

namespace PriraTix.JalsaBex.Addins.Common.Authentication;

/// <summary>
/// Allows sign in in a dedicated tenant, restricted to the instance [JalsaBexSettings.EnvironmentConfiguration]
/// </summary>
public class EntraTenantLoginService
{
    private readonly IConfigurationProvider _configurationProvider;
    private readonly OauthCredentialCache _credentialCache;
    private readonly IWindowManager _windowManager;
    /// <summary>
    /// Non-null only while a sign-in runs; it doubles as the in-progress flag and is reset in the
    /// finally block.
    /// </summary>
    private string _currentTenantLoginUrl = null;

    private EnvironmentConfiguration Environment => _configurationProvider.ActiveEnvironment;

    public EntraTenantLoginService(IConfigurationProvider configurationProvider, OauthCredentialCache credentialCache, IWindowManager windowManager)
    {
        _configurationProvider = configurationProvider;
        _credentialCache = credentialCache;
        _windowManager = windowManager;
    }

    /// <summary>
    /// Determines if a login process is currently in progress
    /// </summary>
    public bool IsSignInInProgress => _currentTenantLoginUrl != null;

    /// <param name="tenantId">A tenant that the user is contained in, could be his personal entra tenant</param>
    public async Task<bool> SignInAsync(string tenantId, CancellationToken cancellationToken)
    {
        // A second call reopens the pending URL instead of starting another listener, and reports
        // false.
        if (_currentTenantLoginUrl != null)
        {
            // there is a sign in process already in progress, return false whether or not the tenant might have been different
            OpenInBrowser(_currentTenantLoginUrl);
            return false;
        }

        try
        {
            // Disposed when the try block ends, which shuts down its listener on success, failure
            // or timeout alike.
            using var identityClient = new LoginIdentityClient(Environment.BaseIdentityServerAddress, new NetworkListenerFactory(), _configurationProvider);

            // Linked so that either the caller's token or the timeout triggers StopOperation,
            // which makes CompleteLoginAsync return null.
            using var timeoutCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            using var _ = timeoutCts.Token.Register(identityClient.StopOperation);

            // start listening and provide a url containing the authentication information
            var startLoginUrl = await identityClient.StartLoginAsync();

            _currentTenantLoginUrl = TenantLoginUrlBuilder.Build(Environment.BaseWebAddress, CultureInfo.CurrentUICulture, tenantId, startLoginUrl);
            OpenInBrowser(_currentTenantLoginUrl);

            // The five minutes start only once the browser is opened, so preparing the login does
            // not count against them.
            timeoutCts.CancelAfter(CallbackTimeout);

            var loginResult = await identityClient.CompleteLoginAsync();

            // Null means the operation was stopped by cancellation or timeout, not that the
            // identity server reported an error.
            if (loginResult == null)
            {
                // login cancelled by user
                return false;
            }

            if (loginResult.IsError)
            {
                throw new LoginException(loginResult.Error);
            }

            var storageKey = CredentialStorage.GetInteractiveCredentialStorageKey(Environment.UniqueId);
            
            _credentialCache.Set(loginResult, storageKey);
        }
        finally
        {
            // Cleared on every exit path so a failed or cancelled attempt never blocks the next
            // one.
            _currentTenantLoginUrl = null;
        }

        // Reached only on success; brings the main window back in front of the browser.
        WindowsNativeMethods.SetForegroundWindow(_windowManager.MainWindowHandle);
        WindowsNativeMethods.SetActiveWindow(_windowManager.MainWindowHandle);
        return true;
    }

    private static readonly TimeSpan CallbackTimeout = TimeSpan.FromMinutes(5);

    /// <summary>
    /// UseShellExecute hands the URL to the default browser instead of treating it as an
    /// executable.
    /// </summary>
    private static void OpenInBrowser(string url)
    {
        var startInfo = new ProcessStartInfo
        {
            FileName = url,
            UseShellExecute = true
        };

        Process.Start(startInfo);
    }
}
