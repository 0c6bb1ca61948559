/*
 * Keeps the current OAuth tokens and username in memory and mirrors the refresh token and username
 * into CredentialStorage under a caller-supplied key. A login result or token response fills the
 * cache and saves to storage. A stored Credential reloads the cache without writing back. Clear
 * removes the stored entry and wipes memory. The username is the sub claim, taken from the user's
 * claims when present, otherwise decoded from the identity token.
 */
using PriraTix.JalsaBex.Addins.Common.Authentication;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Models.Authentication;
using PriraTix.JalsaBex.Addins.Common.Scheduler;
using Duende.IdentityModel.OidcClient;
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Claims;

namespace PriraTix.JalsaBex.Addins.Common.Providers
{
    // Should only be used with OAuth2.0
    public class OauthCredentialCache
    {
        private string IdentityToken { get; set; }
        public string AccessToken { get; set; }
        public DateTime AccessTokenExpiration { get; set; }
        public string RefreshToken { get; private set; }
        public string Username { get; private set; }
        public string RefreshTokenStorageKey { get; private set; }

        /// <summary>
        /// Used after an interactive OIDC login: the key is recorded first, because the save at the
        /// end writes under it.
        /// </summary>
        public void Set(LoginResult loginResult, string credentialStorageKey)
        {
            this.RefreshTokenStorageKey = credentialStorageKey;
            this.ExtractTokens(loginResult);
            var username = ParseUsernameFromLoginResult(loginResult);
            this.Username = username;
            CredentialStorage.SaveToken(this.RefreshTokenStorageKey, this.RefreshToken, username);
        }

        public void Set(OAuthTokenResponse tokenResponse , string credentialStorageKey)
        {
            this.RefreshTokenStorageKey = credentialStorageKey;
            this.ExtractTokens(tokenResponse);
            // In an unattended run the username comes from the credential already stored under the
            // key instead of the identity token; it is null if nothing is stored there.
            var username = ScheduleJobManagerBase.IsUnattendedExecution() ? CredentialStorage.GetStoredCredentials(this.RefreshTokenStorageKey)?.Username : this.ParseUsernameFromIdentityToken();
            this.Username = username;
            CredentialStorage.SaveToken(this.RefreshTokenStorageKey, this.RefreshToken, username);
        }

        /// <summary>
        /// Restores from storage, where the password field carries the refresh token; the access
        /// and identity tokens are left as they were.
        /// </summary>
        public void Set(Credential credential)
        {
            this.RefreshTokenStorageKey = credential.StorageKey;
            this.RefreshToken = credential.Password;
            this.Username = credential.Username;
        }

        public string ParseUsernameFromIdentityToken()
        {
            if (this.IdentityToken == null) return null;
            return ParseUsernameFromIdentityToken(this.IdentityToken);
        }

        private static string ParseUsernameFromLoginResult(LoginResult loginResult)
        {
            // Prefers the sub claim on the user principal; if there is no user, no claims or no
            // sub claim, it decodes the identity token, and yields null when that token is also
            // missing.
            return loginResult?.User?.Claims?.FirstOrDefault(claim => claim.Type == "sub")?.Value ?? ParseUsernameFromIdentityToken(loginResult?.IdentityToken);
        }

        private static string ParseUsernameFromIdentityToken(string identityToken)
        {
            if (string.IsNullOrWhiteSpace(identityToken)) return null;

            var handler = new JwtSecurityTokenHandler();
            // ReadJwtToken only decodes the token without validating its signature, and it throws
            // on a malformed token.
            var jsonWebToken = handler.ReadJwtToken(identityToken);
            return jsonWebToken.Claims.FirstOrDefault(claim => claim.Type == "sub")?.Value;
        }

        public void Clear()
        {
            // Storage is touched only when a key was recorded, so clearing a cache that was never
            // set makes no storage call.
            if (this.RefreshTokenStorageKey != null)
            {
                CredentialStorage.Clear(this.RefreshTokenStorageKey);
                this.RefreshTokenStorageKey = null;
            }

            this.AccessToken = null;
            this.AccessTokenExpiration = DateTime.MinValue;
            this.RefreshToken = null;
            this.IdentityToken = null;
            this.Username = null;
        }

        private void ExtractTokens(LoginResult loginResult)
        {
            this.AccessToken = loginResult.AccessToken;
            this.AccessTokenExpiration = ToAccessTokenExpiration(loginResult.AccessTokenExpiration);
            this.RefreshToken = loginResult.RefreshToken;
            this.IdentityToken = loginResult.IdentityToken;
        }

        private void ExtractTokens(OAuthTokenResponse tokenResponse)
        {
            this.AccessToken = tokenResponse.AccessToken;
            this.AccessTokenExpiration = tokenResponse.AccessTokenExpiration;
            this.RefreshToken = tokenResponse.RefreshToken;
            this.IdentityToken = tokenResponse.IdentityToken;
        }

        /// <summary>
        /// Converts the OIDC offset to local time, so this path stores a local DateTime, while the
        /// token-response path keeps whatever DateTime the response carries.
        /// </summary>
        private static DateTime ToAccessTokenExpiration(DateTimeOffset accessTokenExpiration) => accessTokenExpiration.LocalDateTime;

    }
}
