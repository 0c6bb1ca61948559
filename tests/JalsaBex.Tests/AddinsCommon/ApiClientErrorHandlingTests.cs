/*
 * Checks how the add-in's API client turns HTTP error statuses from a LoopbackServer into token
 * refreshes, retries and typed exceptions. Each test builds a server whose answer function decides
 * by request path, points a TestAddin at it and signs in. It then calls one client method and
 * inspects both the exception and the requests the server recorded. Identity serves the discovery,
 * key set and token endpoints so that a refresh can take place; other paths fall through to the
 * test's own answer through the ?? operator. The class joins the add-in settings collection, so it
 * never runs alongside other tests that write those settings.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using PriraTix.JalsaBex.Addins.Common.Exceptions;
using PriraTix.JalsaBex.Addins.Common.Utils;
using Xunit;
using Resources = PriraTix.JalsaBex.Addins.Common.Properties.Resources;

namespace JalsaBex.Tests.AddinsCommon
{
    [Collection(AddinSettingsCollection.Name)]
    public class ApiClientErrorHandlingTests
    {
        /// <summary>
        /// The exact path GetHubList requests, matched with == below to count hub-list calls.
        /// </summary>
        private const string Hubs = "/v3/hubs";

        /// <summary>The identity server's discovery document and token endpoint, answering refreshes with <paramref name="token"/>.</summary>
        internal static Answer Identity(LoopbackServer server, ReceivedRequest request, Func<Answer> token)
        {
            // The authority is the server's base URL plus "identity", so every endpoint listed in
            // the discovery document points back at this same server.
            var authority = server.BaseUrl + "identity";
            if (request.PathAndQuery.StartsWith("/identity/.well-known/openid-configuration"))
            {
                return Answer.Ok($@"{{""issuer"":""{authority}"",""token_endpoint"":""{authority}/connect/token"",""jwks_uri"":""{authority}/.well-known/jwks"",""authorization_endpoint"":""{authority}/connect/authorize"",""revocation_endpoint"":""{authority}/connect/revocation""}}");
            }

            if (request.PathAndQuery.StartsWith("/identity/.well-known/jwks"))
            {
                // Answers the key set request with an empty list of keys.
                return Answer.Ok(@"{""keys"":[]}");
            }

            // Returns null for any path outside the identity server, letting the caller's ??
            // supply the API answer. The token answer is built by calling token only when the
            // token endpoint is hit, so a test can delay it or change it between calls.
            return request.PathAndQuery.StartsWith("/identity/connect/token") ? token() : null;
        }

        [Fact]
        public async Task Unauthorized_RefreshesTheTokenOnceAndRetries()
        {
            // The variable is declared first and assigned after, because the answer lambda needs
            // server.BaseUrl and a variable cannot be used in its own initialiser.
            LoopbackServer server = null;
            // API calls succeed only with the refreshed token access-2; the signed-in token draws
            // a 401, which should prompt exactly one refresh and a retry.
            server = new LoopbackServer(r => Identity(server, r, () => Answer.Ok(@"{""access_token"":""access-2"",""refresh_token"":""refresh-2"",""token_type"":""Bearer"",""expires_in"":3600}"))
                                             ?? (r.Authorization == "Bearer access-2" ? Answer.Ok("[]") : Answer.Error(401)));
            using (server)
            {
                var addin = new TestAddin(server.BaseUrl);
                addin.SignIn();

                var hubs = await addin.Client.GetHubList();

                Assert.Empty(hubs);
                Assert.Equal(1, server.Requests.Count(r => r.PathAndQuery.StartsWith("/identity/connect/token")));
                // The one refresh must have sent the sign-in's refresh token, refresh-1, in its
                // form body.
                Assert.Contains("refresh_token=refresh-1", server.Requests.Single(r => r.PathAndQuery.StartsWith("/identity/connect/token")).Body);
                Assert.Equal("access-2", addin.CredentialCache.AccessToken);
                // A successful refresh must not log the user out.
                Assert.Equal(0, addin.SessionManager.LogoutsBecauseAuthenticationRequired);
            }
        }

        [Fact]
        public async Task Unauthorized_WhenTheRefreshIsRefused_LogsOutAndThrowsSessionExpired()
        {
            LoopbackServer server = null;
            // The token endpoint refuses with invalid_grant and every API call gets a 401, so the
            // refresh fails.
            server = new LoopbackServer(r => Identity(server, r, () => Answer.Error(400, @"{""error"":""invalid_grant""}")) ?? Answer.Error(401));
            using (server)
            {
                var addin = new TestAddin(server.BaseUrl);
                addin.SignIn();

                await Assert.ThrowsAsync<ApiRefreshTokenExpiredException>(() => addin.Client.GetHubList());

                // The user is logged out once and the refresh token is cleared. The hub list was
                // requested a single time, so the failed refresh led to no retry.
                Assert.Equal(1, addin.SessionManager.LogoutsBecauseAuthenticationRequired);
                Assert.Null(addin.CredentialCache.RefreshToken);
                Assert.Single(server.Requests, r => r.PathAndQuery == Hubs);
            }
        }

        [Fact]
        public async Task Forbidden_IsAnExpiredSubscriptionOnlyWhenTheServiceSaysSo()
        {
            // Only the hub list's 403 carries the SubscriptionIsNotActive code. Any other path
            // gets a 403 with an unrelated code, which should surface as a plain forbidden error.
            using (var server = new LoopbackServer(r => r.PathAndQuery == Hubs
                                                            ? Answer.Error(403, @"{""Code"":""SubscriptionIsNotActive"",""Message"":""Subscription is not active.""}")
                                                            : Answer.Error(403, @"{""Code"":""Unknown""}")))
            {
                var addin = new TestAddin(server.BaseUrl);
                addin.SignIn();

                await Assert.ThrowsAsync<ApiExpiredSubscriptionException>(() => addin.Client.GetHubList());
                await Assert.ThrowsAsync<ApiRequestForbiddenException>(() => addin.Client.GetProjectDetails(new ProjectApiContext("jalsabex-demo", 10)));
            }
        }

        [Fact]
        public async Task NotFound_MeansDeletedOrArchivedOnlyForIssueRoutes()
        {
            // Every path answers the same 404, so only the route the client called can explain the
            // different messages.
            using (var server = new LoopbackServer(r => Answer.Error(404, @"{""Message"":""Not found.""}")))
            {
                var addin = new TestAddin(server.BaseUrl);
                addin.SignIn();

                var onIssue = await Assert.ThrowsAsync<ApiException>(() => addin.Client.GetIssueDetail(new IssueApiContext("jalsabex-demo", 10, 7)));
                var onProject = await Assert.ThrowsAsync<ApiException>(() => addin.Client.GetProjectDetails(new ProjectApiContext("jalsabex-demo", 10)));

                Assert.Equal(Resources.Error_IssueDeletedOrArchived, onIssue.Message);
                Assert.NotEqual(Resources.Error_IssueDeletedOrArchived, onProject.Message);
                // Confirms the issue call reached its route, laid out as
                // /v3/hubs/{hub}/projects/{project}/issues/{issue}.
                Assert.Contains(server.Requests, r => r.PathAndQuery == "/v3/hubs/jalsabex-demo/projects/10/issues/7");
            }
        }

        [Fact]
        public async Task Conflict_WithProfileNotCreated_AsksToCompleteTheProfile()
        {
            // The WebsiteLoginUrl in the 409 body should be carried on the exception as
            // CompleteProfileUrl.
            using (var server = new LoopbackServer(r => Answer.Error(409, @"{""Code"":""ProfileNotCreated"",""WebsiteLoginUrl"":""https://app.jalsabex.example/profile""}")))
            {
                var addin = new TestAddin(server.BaseUrl);
                addin.SignIn();

                var exception = await Assert.ThrowsAsync<IncompleteUserProfileException>(() => addin.Client.GetHubList());

                Assert.Equal("https://app.jalsabex.example/profile", exception.CompleteProfileUrl);
            }
        }

        /// <summary>
        /// Each 429 asks for a one-second wait, and the 30 second timeout bounds the test if the
        /// client kept retrying.
        /// </summary>
        [Fact(Timeout = 30000)]
        public async Task TooManyRequests_RetriesAsManyTimesAsSetThenFails()
        {
            using (var server = new LoopbackServer(r =>
                   {
                       var answer = Answer.Error(429);
                       answer.Headers["Retry-After"] = "1";
                       return answer;
                   }))
            {
                // With one retry allowed, the server should see 2 requests, the first and one
                // retry, before the client gives up with the too-many-requests message.
                var addin = new TestAddin(server.BaseUrl, maxRetriesOn429: 1);
                addin.SignIn();

                var exception = await Assert.ThrowsAsync<ApiException>(() => addin.Client.GetHubList());

                Assert.Equal(Resources.Error_ApiTooManyRequests, exception.Message);
                Assert.Equal(2, server.Requests.Count);
                // A 429 must not trigger a token refresh, so both requests keep the sign-in's
                // access-1 token.
                Assert.All(server.Requests, r => Assert.Equal("Bearer access-1", r.Authorization));
            }
        }
    }

    /// <summary>Tests that write the add-in's appSettings run one at a time.</summary>
    [CollectionDefinition(Name)]
    public class AddinSettingsCollection
    {
        /// <summary>
        /// The collection name shared by the [Collection] attributes of the test classes that write
        /// appSettings.
        /// </summary>
        public const string Name = "Add-in settings";
    }
}
