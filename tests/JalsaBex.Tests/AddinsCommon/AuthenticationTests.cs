/*
 * Exercises the add-in's authentication setup: token refresh against a LoopbackServer, the
 * addresses of the configured environment, and the certificate callback in internal mode. The
 * class belongs to the AddinSettingsCollection, so xUnit runs it serially with the other tests of
 * that collection. That matters because these tests change the registry, the stored credentials
 * and the process-wide ServicePointManager callback.
 */
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Threading.Tasks;
using Microsoft.Win32;
using PriraTix.JalsaBex.Addins.Common.Authentication;
using PriraTix.JalsaBex.Addins.Common.Utils;
using Xunit;

namespace JalsaBex.Tests.AddinsCommon
{
    [Collection(AddinSettingsCollection.Name)]
    public class AuthenticationTests
    {
        [Fact]
        public async Task TokenRefresh_ConcurrentCallersShareOneRequest_AndARefusalForgetsTheTokens()
        {
            var refuse = false;
            // The server is declared before it is assigned so the handler lambda can pass it to
            // Identity. Requests that Identity does not answer fall through to a 404.
            LoopbackServer server = null;
            server = new LoopbackServer(r => ApiClientErrorHandlingTests.Identity(server, r, () =>
            {
                // Holding each token request for 200 ms keeps the first one open while the second
                // caller arrives, which makes the sharing visible.
                System.Threading.Thread.Sleep(200);
                return refuse
                           ? Answer.Error(400, @"{""error"":""invalid_grant""}")
                           : Answer.Ok(@"{""access_token"":""access-2"",""refresh_token"":""refresh-2"",""token_type"":""Bearer"",""expires_in"":3600}");
            }) ?? Answer.Error(404));
            using (server)
            {
                var addin = new TestAddin(server.BaseUrl);
                addin.SignIn();

                var first = addin.TokenRefreshService.RequestToken("refresh-1", "Tests");
                var second = addin.TokenRefreshService.RequestToken("refresh-1", "Tests");
                var responses = await Task.WhenAll(first, second);

                // Two callers produced one request to the token endpoint. The second RequestToken
                // joined the request already in flight, and both callers got its access token.
                Assert.Single(server.Requests, r => r.PathAndQuery.StartsWith("/identity/connect/token"));
                Assert.All(responses, response => Assert.Equal("access-2", response.AccessToken));
                Assert.Equal("refresh-2", addin.CredentialCache.RefreshToken);
                // The new refresh token replaces the old one both in memory and in the stored
                // credentials for the Tests target, where it is kept as the password.
                Assert.Equal("refresh-2", CredentialStorage.GetStoredCredentials("Tests").Password);

                refuse = true;
                // From here the server answers 400 with invalid_grant. The refusal must surface as
                // RefreshTokenException and wipe both the cached access token and the stored
                // credentials.
                await Assert.ThrowsAsync<RefreshTokenException>(() => addin.Authenticator.RefreshToken());

                Assert.Null(addin.CredentialCache.AccessToken);
                Assert.Null(CredentialStorage.GetStoredCredentials("Tests"));
            }
        }

        [Fact]
        public void ConfiguredEnvironment_TakesItsAddressesFromTheAddinSettings()
        {
            // Nothing needs to listen on this address: the test only reads configuration derived
            // from it.
            var addin = new TestAddin("http://127.0.0.1:5999/", maxRetriesOn429: 3);

            var environment = addin.Configuration.ActiveEnvironment;

            Assert.Equal(EnvironmentHelper.ConfiguredEnvironmentUniqueId, environment.UniqueId);
            Assert.Equal("http://127.0.0.1:5999/", environment.BaseWebApiAddress);
            // The identity and core addresses are derived from the base. "identity" is appended
            // for the first, and "core/{0}" keeps the placeholder for the data centre.
            Assert.Equal("http://127.0.0.1:5999/identity", environment.BaseIdentityServerAddress);
            Assert.Equal("http://127.0.0.1:5999/core/{0}", environment.BaseCoreServiceAddress);
            Assert.True(addin.Configuration.UseConfiguredEnvironment);
            Assert.Equal(3, addin.Configuration.MaxNbRetriesOn429);
            // Lookups by id return the shared instances, and an unknown id throws instead of
            // returning null.
            Assert.Same(EnvironmentHelper.StagingEnvironment, EnvironmentHelper.GetEnvironmentById("staging"));
            Assert.Throws<System.ArgumentException>(() => EnvironmentHelper.GetEnvironmentById("Nowhere"));
        }

        [Fact]
        public void InternalMode_AcceptsAnUntrustedCertificateChainFromTheInternalEnvironmentsOnly()
        {
            // CreateSubKey opens the key if it already exists, so this works whether or not the
            // settings key is there.
            using (var key = Registry.CurrentUser.CreateSubKey(@"Software\PriraTix\JalsaBex\"))
            {
                key.SetValue("InternalMode", "True");
            }
            try
            {
                // This must run after the registry value is set, because the callback is installed
                // only in internal mode.
                CertificateHelper.ConfigureServerCertificateValidationCallback();
                // Calls the installed callback directly with chain errors, the case of a
                // self-signed certificate. The certificate and chain are null because the callback
                // never reads them.
                bool Accepts(string address) =>
                    ServicePointManager.ServerCertificateValidationCallback(WebRequest.Create(address), null, null, SslPolicyErrors.RemoteCertificateChainErrors);

                // Staging hosts are expected to match, including a core-service host whose
                // data-centre label fills the {0} placeholder. The production host and an unknown
                // host are refused.
                Assert.True(Accepts("https://api.staging.jalsabex.example/v2/hubs"));
                Assert.True(Accepts("https://core-eu.staging.jalsabex.example/permissions"));
                Assert.False(Accepts("https://api.jalsabex.example/v2/hubs"));
                Assert.False(Accepts("https://elsewhere.example/"));
            }
            finally
            {
                // Resetting the global callback and removing the value keeps later tests in the
                // same process from inheriting internal mode. DeleteValue with false does not
                // throw if the value is already gone.
                ServicePointManager.ServerCertificateValidationCallback = null;
                using (var key = Registry.CurrentUser.CreateSubKey(@"Software\PriraTix\JalsaBex\"))
                {
                    key.DeleteValue("InternalMode", false);
                }
            }
        }
    }
}
