/*
 * Holds the tokens from an OAuth sign-in, together with the time the access token expires.
 */
namespace PriraTix.JalsaBex.Addins.Common.Models.Authentication;

public class OAuthTokenResponse
{
    public string AccessToken { get; set; }

    public string IdentityToken { get; set; }

    public string RefreshToken { get; set; }

    public DateTime AccessTokenExpiration { get; set; }
}
