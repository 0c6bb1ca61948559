/*
 * Runs an interactive loopback login. StartLoginAsync starts the network listener, uses its
 * address as the redirect URI and returns the start URL to open in a browser; CompleteLoginAsync
 * then waits for the browser's callback, lets OidcClient turn it into a LoginResult and redirects
 * the browser to the identity server's logged-in page. The authorization state from the first call
 * is needed by the second, so both must run in that order on one instance. StopOperation unblocks
 * a pending wait and makes CompleteLoginAsync return null instead of throwing.
 */
using PriraTix.JalsaBex.Addins.Common.Exceptions;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Data.Exceptions;
using Duende.IdentityModel.Client;
using Duende.IdentityModel.OidcClient;
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace PriraTix.JalsaBex.Addins.Common.Authentication;

public sealed class LoginIdentityClient : IdentityClient, IDisposable
{
    private INetworkListener networkListener;
    private AuthorizeState authorizationState;

    private static string CurrentLanguageCode => CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;

    public string BaseUrl { get; }

    private CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

    public LoginIdentityClient(string baseUrl, INetworkListenerFactory networkListenerFactory, IConfigurationProvider configurationProvider)
        : base(baseUrl, configurationProvider.OAuthClientId)
    {
        networkListener = networkListenerFactory.Create();
        BaseUrl = baseUrl;
    }

    /// <summary>
    /// Creates a <see cref="AuthorizeState"/>, starts listening for incoming requests asynchronously and returns a login url.
    /// </summary>
    public async Task<string> StartLoginAsync()
    {
        try
        {
            // The redirect URI must be set before PrepareLoginAsync so that the prepared start URL
            // points back to this listener.
            Client.Options.RedirectUri = networkListener.StartListening();
            authorizationState = await Client.PrepareLoginAsync(
                new Parameters { { "ui_locales", CurrentLanguageCode } });
        }
        catch (Exception exception)
        {
            throw new ConnectivityFailureException("Error while preparing login.", exception);
        }

        return authorizationState.StartUrl;
    }
    
    /// <summary>
    /// Asynchronously waits until an incoming request is received, processes it, sends a response and returns a <see cref="LoginResult"/> if the request contains authentication information, otherwise returns null.
    /// </summary>
    public async Task<LoginResult> CompleteLoginAsync()
    {
        try
        {
            var requestedUrlAsString = await networkListener.WaitIncomingRequestAsync();

            var loginResult = await Client.ProcessResponseAsync(requestedUrlAsString, authorizationState);

            await networkListener.RedirectPreviousRequestAsync(BuildIdentityServerUrl("Account/LoggedIn"));

            return loginResult;
        }
        catch (Exception exception)
        {
            // A failure after StopOperation counts as a cancellation: stopping the listener makes
            // the wait fail, and null is returned instead of a LoginException.
            if (cancellationTokenSource.IsCancellationRequested)
            {
                return null;
            }

            throw new LoginException("Error while completing login.", exception);
        }
    }

    private string BuildIdentityServerUrl(string path)
    {
        var uriBuilder = new UriBuilder(Client.Options.Authority);
        // Joins the paths without a doubled slash, e.g. an authority path "/identity/" plus
        // "Account/LoggedIn" gives "/identity/Account/LoggedIn"; the query carries the UI
        // language.
        uriBuilder.Path = uriBuilder.Path.TrimEnd('/') + "/" + path;
        uriBuilder.Query = $"ui_locales={CurrentLanguageCode}";

        return uriBuilder.Uri.OriginalString;
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposing)
    {
        if (!disposing)
        {
            return;
        }

        networkListener?.Dispose();
        networkListener = null;

        cancellationTokenSource?.Dispose();
        cancellationTokenSource = null;
    }

    /// <summary>
    /// Cancels first so that the error raised by stopping the listener is already seen as a
    /// cancellation.
    /// </summary>
    public void StopOperation()
    {
        cancellationTokenSource?.Cancel();
        networkListener?.StopListening();
    }
}
