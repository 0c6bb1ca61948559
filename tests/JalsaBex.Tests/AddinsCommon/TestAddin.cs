/*
 * Builds the add-in's client stack for tests against a local server. The constructor first
 * rewrites the test assembly's dll.config appSettings so the configured environment points at the
 * given base URL. It then creates the reference, configuration provider, credential cache, token
 * refresh service, authenticator and API client, each from the ones before it, and the last three
 * share one credential cache. SignIn fills that shared cache directly, so later client calls have
 * tokens without a browser flow. RecordingSessionManager counts the forced logouts the client asks
 * for.
 */
using System;
using System.Configuration;
using System.Reflection;
using System.Threading.Tasks;
using JalsaBex.Common.WebAPI.Models.Model.v2.Enums;
using PriraTix.JalsaBex.Addins.Common.Authentication;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Providers;
using PriraTix.JalsaBex.Addins.Common.Services;

namespace JalsaBex.Tests.AddinsCommon
{
    /// <summary>The add-in a host would describe: here the test assembly, whose dll.config holds the add-in's appSettings.</summary>
    public sealed class TestAddinReference : AddinReferenceBase
    {
        public override SupportedFeatures SupportedFeatures { get; } = new SupportedFeatures();
        public override SettingsAddinType AddinType => SettingsAddinType.Revit;
        public override IssueCreationSource IssueCreationSource => IssueCreationSource.None;
        public override AddinMode AddinMode => AddinMode.Addin;
        public override Assembly AddinAssembly => typeof(TestAddinReference).Assembly;
        public override string SoftwareReleaseVersion => "2025";
        public override string SoftwareRuntimeName => "Tests";
        /// <summary>
        /// Returns the number's default string form with no unit conversion; a null input gives
        /// null through the null-conditional operator.
        /// </summary>
        public override string TryConvertFromMeters(double? value) => value?.ToString();
    }

    /// <summary>Counts the logouts the client asks for, as the panel's session manager would receive them.</summary>
    public sealed class RecordingSessionManager : ISessionManager
    {
        public int LogoutsBecauseAuthenticationRequired { get; private set; }

        public event EventHandler LoggedOut;

        /// <summary>
        /// Ignored, because the tests only count logouts.
        /// </summary>
        public void SetIsAuthenticated(bool isAuthenticated)
        {
        }

        public Task LogoutBecauseAuthenticationRequired()
        {
            LogoutsBecauseAuthenticationRequired++;
            // Raises LoggedOut after counting, so a subscriber already sees the incremented count.
            LoggedOut?.Invoke(this, EventArgs.Empty);
            return Task.CompletedTask;
        }

        /// <summary>
        /// A plain logout goes through the same path, so it is counted as well.
        /// </summary>
        public Task Logout() => LogoutBecauseAuthenticationRequired();

        public void SkipWaitingForLogoutConfirmation()
        {
        }
    }

    /// <summary>
    /// The add-in's pieces as IocContainer.Configure() joins them, with its appSettings pointing the configured environment at a test server.
    /// </summary>
    public sealed class TestAddin
    {
        public TestAddin(string baseUrl, int maxRetriesOn429 = 1)
        {
            // Writes the settings before any component below is created, so they are on disk when
            // the configuration provider is built.
            WriteAppSettings(baseUrl, maxRetriesOn429);
            Reference = new TestAddinReference();
            Configuration = new CommonConfigurationProvider(Reference);
            // Switches to the configured environment, the one the UseConfiguredEnvironment and
            // Base* settings written above describe.
            Configuration.SetEnvironmentToConfigured();
            CredentialCache = new OauthCredentialCache();
            TokenRefreshService = new OAuthTokenRefreshService(Configuration, CredentialCache);
            Authenticator = new JalsaBexApiAuthenticator(CredentialCache, TokenRefreshService);
            // SessionManager is already set here, because C# runs field and auto-property
            // initializers before the constructor body; the fifth argument is passed as null.
            Client = new JalsaBexApiClient(Authenticator, CredentialCache, Reference, Configuration, null, SessionManager);
        }

        public TestAddinReference Reference { get; }
        public CommonConfigurationProvider Configuration { get; }
        public OauthCredentialCache CredentialCache { get; }
        public OAuthTokenRefreshService TokenRefreshService { get; }
        public JalsaBexApiAuthenticator Authenticator { get; }
        public RecordingSessionManager SessionManager { get; } = new RecordingSessionManager();
        public JalsaBexApiClient Client { get; }

        /// <summary>Signs in as the identity server would have: an access token valid for an hour and a refresh token.</summary>
        public void SignIn(string accessToken = "access-1", string refreshToken = "refresh-1")
        {
            CredentialCache.AccessToken = accessToken;
            // Sets the expiry an hour ahead of the local clock, which is long enough for a test to
            // run.
            CredentialCache.AccessTokenExpiration = DateTime.Now.AddHours(1);
            // Stores the refresh token under the name "Tests", the same string as
            // SoftwareRuntimeName.
            CredentialCache.Set(new Credential("Tests", "jane.doe@example.com", refreshToken));
        }

        private static void WriteAppSettings(string baseUrl, int maxRetriesOn429)
        {
            // Opens the config file that belongs to the test assembly (its path plus ".config"),
            // not the test runner's exe config.
            var configuration = ConfigurationManager.OpenExeConfiguration(typeof(TestAddinReference).Assembly.Location);
            var settings = configuration.AppSettings.Settings;
            void Set(string key, string value)
            {
                // Remove then Add replaces any earlier value; Add alone on an existing appSettings
                // key would append to it with a comma.
                settings.Remove(key);
                settings.Add(key, value);
            }

            Set("UseConfiguredEnvironment", "true");
            // Paths are appended directly, so baseUrl must end with a slash; a base of X/ gives
            // X/web/.
            Set("BaseWebAddress", baseUrl + "web/");
            Set("BaseWebApiAddress", baseUrl);
            Set("BaseIdentityServerAddress", baseUrl + "identity");
            // Keeps a literal {0} placeholder in the stored address.
            Set("BaseCoreServiceAddress", baseUrl + "core/{0}");
            Set("MaxNbOfRetriesOn429", maxRetriesOn429.ToString());
            // Modified mode writes back only the settings changed above.
            configuration.Save(ConfigurationSaveMode.Modified);
        }
    }
}
