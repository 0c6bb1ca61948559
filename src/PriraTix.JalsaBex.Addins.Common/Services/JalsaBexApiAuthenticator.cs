using PriraTix.JalsaBex.Addins.Common.Authentication;
using PriraTix.JalsaBex.Addins.Common.Providers;
using RestSharp;
using RestSharp.Authenticators;

namespace PriraTix.JalsaBex.Addins.Common.Services;

/// <summary>
/// Signs each Web API request with the bearer token of the signed-in user, refreshing the token when it has expired.
/// </summary>
public class JalsaBexApiAuthenticator : IAuthenticator
{
    private readonly OauthCredentialCache credentialCache;
    private readonly OAuthTokenRefreshService tokenRefreshService;

    public JalsaBexApiAuthenticator(OauthCredentialCache credentialCache, OAuthTokenRefreshService tokenRefreshService)
    {
        this.credentialCache = credentialCache;
        this.tokenRefreshService = tokenRefreshService;
    }

    public async ValueTask Authenticate(IRestClient client, RestRequest request, CancellationToken cancellationToken)
    {
        // A missing or expired token is refreshed before signing. The expiry is compared with
        // local time, so AccessTokenExpiration must be stored in local time.
        if (credentialCache.AccessToken is null || credentialCache.AccessTokenExpiration <= DateTime.Now)
        {
            try
            {
                await RefreshToken().ConfigureAwait(false);
            }
            catch (RefreshTokenException)
            {
                // The Web API answers 401 and the client then logs out.
            }
        }

        // If the refresh failed and no token is cached, the request goes out without an
        // Authorization header.
        if (credentialCache.AccessToken is not null)
        {
            request.AddOrUpdateHeader("Authorization", $"Bearer {credentialCache.AccessToken}");
        }
    }

    /// <summary>
    /// Gets a new access token with the stored refresh token.
    /// </summary>
    /// <exception cref="RefreshTokenException">There is no refresh token, or the identity server refused it.</exception>
    public async Task RefreshToken()
    {
        if (string.IsNullOrEmpty(credentialCache.RefreshToken))
        {
            throw new RefreshTokenException(Properties.Resources.OauthTokenRefreshService_RefreshTokenExceptionMessage, "no refresh token");
        }

        // Authenticate reads the token back from credentialCache after this returns.
        await tokenRefreshService.RequestToken(credentialCache.RefreshToken, credentialCache.RefreshTokenStorageKey).ConfigureAwait(false);
    }
}
