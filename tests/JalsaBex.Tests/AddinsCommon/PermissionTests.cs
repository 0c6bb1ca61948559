/*
 * Exercises how the add-in decides issue permissions. The feature flag cache is loaded first. The
 * permission service then either asks the core service's capabilities endpoint or, when the
 * permission-model flag is off, falls back to the project role. Panel wires the selection, current
 * user, feature flags, permission client and permission service together for one hub, project 10
 * and one user. Serve answers only the feature-flag route and that user's capabilities route for
 * project 10, and gives 404 for anything else.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using JalsaBex.Common.WebAPI.Models.Model.v3;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Providers;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using Xunit;
using ProjectSummary = PriraTix.JalsaBex.Data.ExternalServiceObjects.ProjectSummary;

namespace JalsaBex.Tests.AddinsCommon
{
    [Collection(AddinSettingsCollection.Name)]
    public class PermissionTests
    {
        /// <summary>
        /// Each Panel owns its own selection and user providers, so two panels in one test can hold
        /// different project roles.
        /// </summary>
        private sealed class Panel
        {
            public Panel(TestAddin addin, HubProjectRole role)
            {
                // With the hub located in West Europe, the capabilities request is expected under
                // /core/eu/, the path Serve matches.
                Selection.SetSelectedHub(new HubDetail { Id = "jalsabex-demo", RegionSummary = new RegionSummary { Location = "West Europe" } });
                Selection.SetSelectedProject(new ProjectSummary { Id = 10, Role = role });
                Users.SetCurrentUserModel(new UserApiModel(new UserDetail { Id = 1, UserName = "jane.doe@example.com" }));
                FeatureFlags = new FeatureFlagsCache(addin.Client, Selection, Users);
                Permissions = new PermissionService(new NkPermissionClient(addin.Configuration, addin.Authenticator, Selection, addin.Reference),
                                                    Selection, Users, FeatureFlags, addin.SessionManager, Dispatcher.CurrentDispatcher);
            }

            public CurrentProjectAndHubContextProvider Selection { get; } = new CurrentProjectAndHubContextProvider();
            public CurrentUserProvider Users { get; } = new CurrentUserProvider();
            public FeatureFlagsCache FeatureFlags { get; }
            public PermissionService Permissions { get; }

            /// <summary>
            /// Flags are reloaded first because the permission service was given this cache, and
            /// its answers depend on the permission-model flag.
            /// </summary>
            public async Task LoadAsync()
            {
                await FeatureFlags.Reload();
                await Permissions.LoadForSelectedProjectAsync();
            }
        }

        private static Answer Serve(ReceivedRequest request, bool permissionModel)
        {
            if (request.PathAndQuery == "/v3/hubs/jalsabex-demo/featureflags?projectId=10")
            {
                // The permission-model flag is written as a JSON true or false from the argument;
                // publish-from-revit is always true.
                return Answer.Ok($@"{{""permission-model"":{(permissionModel ? "true" : "false")},""publish-from-revit"":true}}");
            }

            return request.PathAndQuery == "/core/eu/hubs/jalsabex-demo/projects/10/users/jane.doe@example.com/capabilities"
                       ? Answer.Ok(@"{""ActivityCenters"":[{""ActivityCenter"":""Issue"",""Capabilities"":[""can_view_issue"",""can_edit_issue""]}]}")
                       : Answer.Error(404);
        }

        [Fact]
        public async Task Capabilities_AreReadFromTheHubsDataCentre_AndAForbiddenProjectHasNone()
        {
            // Any request not for project 10 gets a 403, which the client is expected to turn into
            // an empty capability list rather than an exception.
            using (var server = new LoopbackServer(r => r.PathAndQuery.Contains("/projects/10/") ? Serve(r, permissionModel: true) : Answer.Error(403)))
            {
                var addin = new TestAddin(server.BaseUrl);
                addin.SignIn();
                var panel = new Panel(addin, HubProjectRole.Read);
                var client = new NkPermissionClient(addin.Configuration, addin.Authenticator, panel.Selection, addin.Reference);

                var capabilities = await client.GetPermissionsAsync("jalsabex-demo", 10, "jane.doe@example.com");
                var forbidden = await client.GetPermissionsAsync("jalsabex-demo", 11, "jane.doe@example.com");

                var issueCapabilities = Assert.Single(capabilities.ActivityCenters);
                Assert.Equal(ActivityCenter.Issue, issueCapabilities.ActivityCenter);
                Assert.Equal(new[] { "can_view_issue", "can_edit_issue" }, issueCapabilities.Capabilities);
                Assert.Empty(forbidden.ActivityCenters);
                // Both capability requests carry the sign-in's bearer token.
                Assert.All(server.Requests, r => Assert.Equal("Bearer access-1", r.Authorization));
            }
        }

        [Fact]
        public async Task WithoutThePermissionModel_TheProjectRoleDecides()
        {
            using (var server = new LoopbackServer(r => Serve(r, permissionModel: false)))
            {
                var addin = new TestAddin(server.BaseUrl);
                addin.SignIn();
                var reader = new Panel(addin, HubProjectRole.Read);
                var editor = new Panel(addin, HubProjectRole.Write);

                await reader.LoadAsync();
                await editor.LoadAsync();

                Assert.True(reader.FeatureFlags.IsFeatureEnabled("publish-from-revit"));
                Assert.False(reader.FeatureFlags.IsFeatureEnabled("permission-model"));
                // With the flag off, a Read role can view but not edit, and a Write role can edit
                // but not archive.
                Assert.False(reader.Permissions.CanEditIssue());
                Assert.True(reader.Permissions.CanViewIssue());
                Assert.True(editor.Permissions.CanEditIssue());
                Assert.False(editor.Permissions.CanArchiveIssue());
                // No request reached the core service, so capabilities were never fetched.
                Assert.DoesNotContain(server.Requests, r => r.PathAndQuery.StartsWith("/core/"));
            }
        }
    }
}
