/*
 * Non-interactive token operations against the identity server: refreshing through the shared
 * OidcClient, and revoking a token at the endpoint named in the server's discovery document.
 */
using Duende.IdentityModel.Client;
using Duende.IdentityModel.OidcClient;
using Duende.IdentityModel.OidcClient.Results;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace PriraTix.JalsaBex.Addins.Common.Authentication;

public class TokenIdentityClient : IdentityClient
{
    private string BaseUrl { get; }

    public TokenIdentityClient(string baseUrl, string clientId) : base(baseUrl, clientId)
    {
        BaseUrl = baseUrl;
    }

    /// <summary>
    /// Get a new access token and refresh token if token has expired.
    /// </summary>
    /// <param name="refreshToken">Token used to request a new access token</param>
    /// <returns><see cref="RefreshTokenResult"/></returns>
    public async Task<RefreshTokenResult> RefreshTokenAsync(string refreshToken)
    {
        return await Client. RefreshTokenAsync(refreshToken);
    }
    
    public async Task RevokeTokenAsync(string token)
    {
        try
        {
            using var client = new HttpClient();
            // The revocation endpoint is looked up on each call with a new HttpClient, then the
            // token is sent with the client id and secret from the OidcClient options.
            var disco = await client.GetDiscoveryDocumentAsync(BaseUrl);

            await client.RevokeTokenAsync(new TokenRevocationRequest
            {
                RequestUri = new Uri(disco.RevocationEndpoint),
                ClientId = Client.Options.ClientId,
                ClientSecret = Client.Options.ClientSecret,
                Token = token
            });
        }
        catch(Exception exception)
        {
            // Any failure, including discovery or network errors, surfaces as a LogoutException
            // that wraps the cause.
            throw new LogoutException(exception);
        }
    }
}
