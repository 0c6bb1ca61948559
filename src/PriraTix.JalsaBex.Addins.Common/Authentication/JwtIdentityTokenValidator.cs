/*
 * Validates the identity token with the JWT handler, using the provider's published keys as
 * signing keys and the client options' clock skew. A valid token yields the claims principal and
 * the signing algorithm from its header. A SecurityTokenException yields a result that carries
 * only its message; other exceptions reach the caller.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Duende.IdentityModel.OidcClient;
using Duende.IdentityModel.OidcClient.Results;
using Microsoft.IdentityModel.Tokens;

namespace PriraTix.JalsaBex.Addins.Common.Authentication;

/// <summary>
/// Checks the identity token the identity server returns at sign-in: its signature against the keys the server
/// publishes, its issuer, its audience (the add-in's client id) and its lifetime.
/// </summary>
public class JwtIdentityTokenValidator : IIdentityTokenValidator
{
    public Task<IdentityTokenValidationResult> ValidateAsync(string identityToken, OidcClientOptions options, CancellationToken cancellationToken = default)
    {
        var provider = options.ProviderInformation;
        // With no key set the key list is empty, so no signature can validate and the token is
        // rejected.
        var parameters = new TokenValidationParameters
        {
            ValidIssuer = provider.IssuerName,
            ValidAudience = options.ClientId,
            IssuerSigningKeys = (provider.KeySet?.Keys ?? []).Select(key => new JsonWebKey
            {
                Kty = key.Kty, Kid = key.Kid, Alg = key.Alg, Use = key.Use, N = key.N, E = key.E, Crv = key.Crv, X = key.X, Y = key.Y
            }),
            ClockSkew = options.ClockSkew
        };
        // Keeps claim types as they are named in the token, such as "sub", instead of mapping them
        // to longer claim type URIs.
        var handler = new JwtSecurityTokenHandler { MapInboundClaims = false };
        try
        {
            var user = handler.ValidateToken(identityToken, parameters, out var token);
            return Task.FromResult(new IdentityTokenValidationResult { User = user, SignatureAlgorithm = ((JwtSecurityToken)token).Header.Alg });
        }
        catch (SecurityTokenException exception)
        {
            return Task.FromResult(new IdentityTokenValidationResult { Error = exception.Message });
        }
    }
}
