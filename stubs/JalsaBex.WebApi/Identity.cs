// Stand-in for the JalsaBex identity server (not available here): OIDC discovery, authorize without a login page, token (PKCE, refresh rotation), revocation, userinfo and jwks.
using System.Buffers.Text;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.WebUtilities;

namespace JalsaBex.WebApi;

public static class Identity
{
    public const string ApiAudience = "JalsaBex_Api";
    public static TimeSpan AccessTokenLifetime = TimeSpan.FromHours(1);
    public static TimeSpan RefreshTokenLifetime = TimeSpan.FromDays(30);
    public static int SignedInUserId = 1;

    private static readonly RSA Key = RSA.Create(2048);
    private static readonly string KeyId = Convert.ToHexString(RandomNumberGenerator.GetBytes(8));
    private static readonly Dictionary<string, AuthCode> Codes = new();
    private static readonly Dictionary<string, Grant> GrantsByRefreshToken = new();
    private static readonly Dictionary<string, Grant> GrantsById = new();
    private static readonly HashSet<string> RevokedAccessTokenIds = new();

    private sealed record AuthCode(string ClientId, string RedirectUri, string Challenge, string Method, string Nonce, string Scope, int UserId, string Tenant, DateTime Expires);

    private sealed class Grant
    {
        public string Id, ClientId, Scope, RefreshToken;
        public int UserId;
        public DateTime RefreshTokenExpires;
        public bool Revoked;
    }

    public static void Map(IEndpointRouteBuilder app)
    {
        var g = app.MapGroup("/identity");
        g.MapGet("/.well-known/openid-configuration", Discovery);
        g.MapGet("/.well-known/openid-configuration/jwks", () => Http.Json(Jwks()));
        g.MapGet("/connect/authorize", Authorize);
        g.MapPost("/connect/token", Token);
        g.MapMethods("/connect/userinfo", new[] { "GET", "POST" }, UserInfo);
        g.MapPost("/connect/revocation", Revoke);
        g.MapGet("/Account/LoggedIn", () => Results.Content(
            "<html><body><p>You are signed in to JalsaBex. You can close this window.</p></body></html>", "text/html"));
    }

    private static string Issuer(HttpRequest r) => $"{r.Scheme}://{r.Host}{r.PathBase}/identity";

    private static IResult Discovery(HttpRequest r)
    {
        var issuer = Issuer(r);
        return Http.Json(new JsonObject
        {
            ["issuer"] = issuer,
            ["jwks_uri"] = issuer + "/.well-known/openid-configuration/jwks",
            ["authorization_endpoint"] = issuer + "/connect/authorize",
            ["token_endpoint"] = issuer + "/connect/token",
            ["userinfo_endpoint"] = issuer + "/connect/userinfo",
            ["revocation_endpoint"] = issuer + "/connect/revocation",
            ["scopes_supported"] = new JsonArray("openid", "offline_access", ApiAudience, "ViewerService_Api_Files", "FileManagement_Api"),
            ["claims_supported"] = new JsonArray("sub", "name", "given_name", "family_name", "email", "preferred_username"),
            ["grant_types_supported"] = new JsonArray("authorization_code", "refresh_token"),
            ["response_types_supported"] = new JsonArray("code"),
            ["response_modes_supported"] = new JsonArray("query"),
            ["subject_types_supported"] = new JsonArray("public"),
            ["id_token_signing_alg_values_supported"] = new JsonArray("RS256"),
            ["code_challenge_methods_supported"] = new JsonArray("S256", "plain"),
            ["token_endpoint_auth_methods_supported"] = new JsonArray("none", "client_secret_post", "client_secret_basic"),
        });
    }

    private static JsonObject Jwks()
    {
        var p = Key.ExportParameters(false);
        return new JsonObject
        {
            ["keys"] = new JsonArray(new JsonObject
            {
                ["kty"] = "RSA", ["use"] = "sig", ["alg"] = "RS256", ["kid"] = KeyId,
                ["n"] = Base64Url.EncodeToString(p.Modulus), ["e"] = Base64Url.EncodeToString(p.Exponent),
            }),
        };
    }

    /// <summary>No login page: approves the seeded user (or the one named by login_hint) and redirects with code and state.
    /// acr_values=tenant:{id} (added by the web site's TenantLogin page) marks a sign-in through that Entra tenant.</summary>
    private static IResult Authorize(HttpRequest r)
    {
        var q = r.Query;
        string redirectUri = q["redirect_uri"], state = q["state"], clientId = q["client_id"];
        // Any client_id and any absolute redirect_uri are accepted here, while an OpenID Connect
        // provider accepts only redirect URIs registered for the client.
        if (string.IsNullOrEmpty(redirectUri) || !Uri.TryCreate(redirectUri, UriKind.Absolute, out _))
        {
            return Http.Bad("redirect_uri is missing or not an absolute URI.");
        }

        IResult Back(params (string Key, string Value)[] values) => Results.Redirect(QueryHelpers.AddQueryString(redirectUri,
            values.Append((Key: "state", Value: state)).Where(v => v.Value != null).Select(v => new KeyValuePair<string, string>(v.Key, v.Value))));

        string challenge = q["code_challenge"], method = q["code_challenge_method"], scope = q["scope"];
        method = string.IsNullOrEmpty(method) ? "plain" : method;
        if (q["response_type"] != "code") return Back(("error", "unsupported_response_type"));
        if (string.IsNullOrEmpty(clientId)) return Back(("error", "invalid_request"), ("error_description", "client_id is required."));
        if (string.IsNullOrEmpty(challenge)) return Back(("error", "invalid_request"), ("error_description", "PKCE code_challenge is required."));
        if (method != "S256" && method != "plain") return Back(("error", "invalid_request"), ("error_description", "Unsupported code_challenge_method."));
        if (scope == null || !scope.Split(' ').Contains("openid")) return Back(("error", "invalid_scope"), ("error_description", "The openid scope is required."));

        var code = NewHandle();
        lock (Store.Sync)
        {
            var user = string.IsNullOrEmpty(q["login_hint"]) ? Store.Users[SignedInUserId] : Store.FindUser(q["login_hint"]);
            if (user == null) return Back(("error", "access_denied"), ("error_description", "Unknown user."));
            var tenant = q["acr_values"].ToString().Split(' ').FirstOrDefault(v => v.StartsWith("tenant:"))?["tenant:".Length..];
            Codes[code] = new AuthCode(clientId, redirectUri, challenge, method, q["nonce"], scope, user.Id, tenant, DateTime.UtcNow.AddMinutes(5));
        }
        return Back(("code", code));
    }

    private static async Task<IResult> Token(HttpRequest r)
    {
        if (!r.HasFormContentType) return TokenError("invalid_request", "A form body is expected.");
        var form = await r.ReadFormAsync();
        var clientId = form["client_id"].ToString();
        // Only the client id is read, from the form or else the Basic header; a client_secret is
        // never checked, although discovery lists client_secret_post and client_secret_basic,
        // under which an OAuth 2.0 server verifies the secret.
        if (string.IsNullOrEmpty(clientId)) clientId = BasicAuthClientId(r);

        lock (Store.Sync)
        {
            switch (form["grant_type"].ToString())
            {
                case "authorization_code":
                {
                    if (!Codes.Remove(form["code"].ToString(), out var code) || code.Expires < DateTime.UtcNow)
                        return TokenError("invalid_grant", "Unknown, used or expired code.");
                    if (code.ClientId != clientId) return TokenError("invalid_grant", "The code was issued to another client.");
                    if (code.RedirectUri != form["redirect_uri"].ToString()) return TokenError("invalid_grant", "redirect_uri does not match.");
                    if (!PkceMatches(code, form["code_verifier"].ToString())) return TokenError("invalid_grant", "PKCE code_verifier does not match.");
                    var grant = new Grant { Id = NewHandle(), ClientId = clientId, Scope = code.Scope, UserId = code.UserId };
                    foreach (var hub in Store.Hubs.Where(h => code.Tenant != null && h.RestrictedTenantId == code.Tenant))
                    {
                        hub.EntraRestrictedUsers.Remove(code.UserId); // signed in through the hub's Entra tenant
                    }
                    GrantsById[grant.Id] = grant;
                    return Issue(r, grant, code.Nonce);
                }
                case "refresh_token":
                {
                    if (!GrantsByRefreshToken.TryGetValue(form["refresh_token"].ToString(), out var grant)
                        || grant.Revoked || grant.RefreshTokenExpires < DateTime.UtcNow)
                        return TokenError("invalid_grant", "Unknown, revoked or expired refresh token.");
                    if (grant.ClientId != clientId) return TokenError("invalid_grant", "The refresh token was issued to another client.");
                    GrantsByRefreshToken.Remove(grant.RefreshToken); // rotation: a refresh token is good once
                    return Issue(r, grant, null);
                }
                default:
                    return TokenError("unsupported_grant_type", "Only authorization_code and refresh_token are supported.");
            }
        }
    }

    private static IResult Issue(HttpRequest r, Grant grant, string nonce)
    {
        var user = Store.Users[grant.UserId];
        var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        var issuer = Issuer(r);
        var accessToken = Sign("at+jwt", new JsonObject
        {
            ["iss"] = issuer, ["aud"] = ApiAudience, ["client_id"] = grant.ClientId, ["sub"] = user.UserName,
            ["scope"] = grant.Scope, ["sid"] = grant.Id, ["jti"] = NewHandle(),
            ["iat"] = now, ["nbf"] = now, ["exp"] = now + (long)AccessTokenLifetime.TotalSeconds,
        });
        var idToken = Sign("JWT", new JsonObject
        {
            ["iss"] = issuer, ["aud"] = grant.ClientId, ["sub"] = user.UserName, ["sid"] = grant.Id, ["nonce"] = nonce,
            ["iat"] = now, ["nbf"] = now, ["auth_time"] = now, ["exp"] = now + 300,
            ["name"] = $"{user.FirstName} {user.LastName}", ["given_name"] = user.FirstName, ["family_name"] = user.LastName,
            ["email"] = user.Email, ["preferred_username"] = user.UserName,
        });

        var response = new JsonObject
        {
            ["access_token"] = accessToken, ["token_type"] = "Bearer", ["expires_in"] = (long)AccessTokenLifetime.TotalSeconds,
            ["id_token"] = idToken, ["scope"] = grant.Scope,
        };
        if (grant.Scope.Split(' ').Contains("offline_access"))
        {
            grant.RefreshToken = NewHandle();
            grant.RefreshTokenExpires = DateTime.UtcNow + RefreshTokenLifetime;
            GrantsByRefreshToken[grant.RefreshToken] = grant;
            response["refresh_token"] = grant.RefreshToken;
        }
        r.HttpContext.Response.Headers.CacheControl = "no-store";
        return Http.Json(response);
    }

    private static IResult UserInfo(HttpRequest r)
    {
        lock (Store.Sync)
        {
            var user = Authenticate(r);
            if (user == null) return Results.Unauthorized();
            return Http.Json(new JsonObject
            {
                ["sub"] = user.UserName, ["name"] = $"{user.FirstName} {user.LastName}", ["given_name"] = user.FirstName,
                ["family_name"] = user.LastName, ["email"] = user.Email, ["preferred_username"] = user.UserName,
            });
        }
    }

    /// <summary>RFC 7009: a refresh token ends its grant (and the grant's access tokens); an access token ends itself.</summary>
    private static async Task<IResult> Revoke(HttpRequest r)
    {
        if (!r.HasFormContentType) return TokenError("invalid_request", "A form body is expected.");
        var token = (await r.ReadFormAsync())["token"].ToString();
        lock (Store.Sync)
        {
            // Any caller may revoke any token here; RFC 7009 has the server authenticate the
            // client and check that the token was issued to that client before revoking it.
            if (GrantsByRefreshToken.Remove(token, out var grant))
            {
                grant.Revoked = true;
            }
            else if (Verify(token, "at+jwt") is { } payload)
            {
                RevokedAccessTokenIds.Add(payload.Get("jti").Str());
            }
        }
        return Results.Ok();
    }

    /// <summary>The user of a valid, unexpired, unrevoked bearer access token, or null. Call under Store.Sync.</summary>
    public static User Authenticate(HttpRequest r)
    {
        var header = r.Headers.Authorization.ToString();
        if (!header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)) return null;
        var payload = Verify(header["Bearer ".Length..].Trim(), "at+jwt");
        if (payload == null || payload.Get("exp").Int() is not { } exp || exp <= DateTimeOffset.UtcNow.ToUnixTimeSeconds()) return null;
        if (RevokedAccessTokenIds.Contains(payload.Get("jti").Str())) return null;
        if (!GrantsById.TryGetValue(payload.Get("sid").Str() ?? "", out var grant) || grant.Revoked) return null;
        return Store.FindUser(payload.Get("sub").Str());
    }

    private static string Sign(string type, JsonObject payload)
    {
        foreach (var empty in payload.Where(kv => kv.Value == null).Select(kv => kv.Key).ToList()) payload.Remove(empty);
        var header = new JsonObject { ["alg"] = "RS256", ["kid"] = KeyId, ["typ"] = type };
        var signingInput = Base64Url.EncodeToString(Encoding.UTF8.GetBytes(header.ToJsonString())) + "."
            + Base64Url.EncodeToString(Encoding.UTF8.GetBytes(payload.ToJsonString()));
        var signature = Key.SignData(Encoding.ASCII.GetBytes(signingInput), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        return signingInput + "." + Base64Url.EncodeToString(signature);
    }

    private static JsonObject Verify(string jwt, string type)
    {
        var parts = jwt.Split('.');
        if (parts.Length != 3) return null;
        try
        {
            var header = JsonNode.Parse(Base64Url.DecodeFromChars(parts[0]));
            if (header.Get("alg").Str() != "RS256" || header.Get("typ").Str() != type) return null;
            var signature = Base64Url.DecodeFromChars(parts[2]);
            if (!Key.VerifyData(Encoding.ASCII.GetBytes(parts[0] + "." + parts[1]), signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)) return null;
            return JsonNode.Parse(Base64Url.DecodeFromChars(parts[1])) as JsonObject;
        }
        catch (Exception e) when (e is FormatException or System.Text.Json.JsonException)
        {
            return null;
        }
    }

    private static bool PkceMatches(AuthCode code, string verifier)
    {
        if (string.IsNullOrEmpty(verifier)) return false;
        var expected = code.Method == "S256" ? Base64Url.EncodeToString(SHA256.HashData(Encoding.ASCII.GetBytes(verifier))) : verifier;
        return CryptographicOperations.FixedTimeEquals(Encoding.ASCII.GetBytes(expected), Encoding.ASCII.GetBytes(code.Challenge));
    }

    private static string BasicAuthClientId(HttpRequest r)
    {
        var header = r.Headers.Authorization.ToString();
        if (!header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase)) return "";
        try
        {
            var pair = Encoding.UTF8.GetString(Convert.FromBase64String(header["Basic ".Length..].Trim()));
            return Uri.UnescapeDataString(pair.Split(':')[0]);
        }
        catch (FormatException)
        {
            return "";
        }
    }

    private static IResult TokenError(string error, string description) =>
        Http.Json(new JsonObject { ["error"] = error, ["error_description"] = description }, 400);

    private static string NewHandle() => Base64Url.EncodeToString(RandomNumberGenerator.GetBytes(32));
}
