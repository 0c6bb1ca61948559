/*
 * Base for the identity clients: builds one OidcClient against the given authority with a fixed
 * scope list, and falls back to DEFAULT_CLIENT_ID when the client id is null or empty.
 */
using Duende.IdentityModel.OidcClient;
using System;

namespace PriraTix.JalsaBex.Addins.Common.Authentication;

public abstract class IdentityClient
{
    const string SCOPE = "ViewerService_Api_Files FileManagement_Api JalsaBex_Api offline_access openid";
    const string DEFAULT_CLIENT_ID = "BT_Addin_Code";

    protected readonly OidcClient Client;

    protected IdentityClient(string baseUrl, string clientId)
    {
        // The discovery document is not refetched for each login, but it is refetched when a token
        // signature check fails.
        var oidcClientOptions = new OidcClientOptions
        {
            Authority = baseUrl,
            ClientId = !String.IsNullOrEmpty(clientId) ? clientId : DEFAULT_CLIENT_ID,
            Scope = SCOPE,
            RefreshDiscoveryDocumentForLogin = false,
            RefreshDiscoveryOnSignatureFailure = true,
            IdentityTokenValidator = new JwtIdentityTokenValidator()
        };

        Client = new OidcClient(oidcClientOptions);
    }
}
