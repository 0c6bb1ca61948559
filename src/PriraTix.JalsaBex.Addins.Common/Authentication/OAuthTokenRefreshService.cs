/*
 * Exchanges a refresh token for new tokens and stores them in the credential cache, so that
 * concurrent callers share a single request. RequestToken reuses any refresh already running, even
 * when called with another token or key, and each waiter clears the shared task once it completes
 * so that the next call starts afresh. A failed refresh clears the whole credential cache and
 * rethrows.
 */
using System.Threading.Tasks;

using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Models.Authentication;
using PriraTix.JalsaBex.Addins.Common.Properties;
using PriraTix.JalsaBex.Addins.Common.Providers;

namespace PriraTix.JalsaBex.Addins.Common.Authentication;

public class OAuthTokenRefreshService
{
    private readonly IConfigurationProvider configurationProvider;
    private readonly OauthCredentialCache credentialCache;

    /// <summary>
    /// The refresh currently in flight, or null; it is read and written only under
    /// synchronizationRoot.
    /// </summary>
    private Task<OAuthTokenResponse> activeRefreshTask;

    private readonly object synchronizationRoot = new object();

    public OAuthTokenRefreshService(IConfigurationProvider configurationProvider, OauthCredentialCache credentialCache)
    {
        this.configurationProvider = configurationProvider;
        this.credentialCache = credentialCache;
    }

    public async Task<OAuthTokenResponse> RequestToken(Credential credential)
    {
        return await RequestToken(credential.Password, credential.StorageKey);
    }

    public async Task<OAuthTokenResponse> RequestToken(string refreshToken, string credentialStorageKey)
    {
        Task<OAuthTokenResponse> refreshTask;

        lock (synchronizationRoot)
        {
            // The lock makes check-and-start atomic, so two simultaneous callers cannot start two
            // refreshes.
            refreshTask = activeRefreshTask ?? (activeRefreshTask = RequestTokenInternal(refreshToken, credentialStorageKey));
        }

        OAuthTokenResponse response;
        try
        {
            response = await refreshTask;
        }
        finally
        {
            lock (synchronizationRoot)
            {
                activeRefreshTask = null;
            }
        }

        return response;
    }

    private async Task<OAuthTokenResponse> RequestTokenInternal(string refreshToken, string credentialStorageKey)
    {
        try
        {
            var tokenResponse = await DoRequestTokenCall(refreshToken);
            credentialCache.Set(tokenResponse, credentialStorageKey);
            return tokenResponse;
        }
        catch (System.Exception)
        {
            // Any failure, including a rejected refresh token, clears the cache so that stale
            // credentials are not reused.
            credentialCache.Clear();
            throw;
        }
    }

    /// <summary>
    /// A new client is built on each call from the active environment, so a change of environment
    /// applies to the next refresh.
    /// </summary>
    private async Task<OAuthTokenResponse> DoRequestTokenCall(string refreshToken)
    {
        var token = new TokenIdentityClient(configurationProvider.ActiveEnvironment.BaseIdentityServerAddress, configurationProvider.OAuthClientId);
        var response = await token.RefreshTokenAsync(refreshToken);

        if (response.IsError)
        {
            throw new RefreshTokenException(Resources.OauthTokenRefreshService_RefreshTokenExceptionMessage, response.Error);
        }

        // The expiry is converted to local time before it is stored.
        return new OAuthTokenResponse
        {
            AccessToken = response.AccessToken,
            IdentityToken = response.IdentityToken,
            RefreshToken = response.RefreshToken,
            AccessTokenExpiration = response.AccessTokenExpiration.LocalDateTime
        };
    }
}
