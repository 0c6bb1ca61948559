// Stand-in for the JalsaBex cloud service (not available here): hubs, projects, users, user profile and add-in settings, feature flags, product versions.
using System.Text.Json.Nodes;

namespace JalsaBex.WebApi;

/// <summary>
/// Serves hub, project, user and add-in settings endpoints from the shared in-memory Store, and
/// each handler takes Store.Sync before touching it. Map registers the hub list and product lookup
/// at the root, then the same handlers on every group from Ctx.HubGroups and Ctx.ProjectGroups.
/// Project routes go through OfProject, which answers 404 when Ctx.Project returns null. Add-in
/// settings are keyed by an index into AddinTypes, and AddinType accepts either that number or the
/// name, case-insensitively. UserProfile falls back to defaults when nothing is saved, while
/// SaveAddinSettings lays the body over the defaults, matching known keys case-insensitively, and
/// stores the result on the current user. Adding a project user needs hub membership and a role of
/// 0, 128 or 255; adding a hub user creates a user for an unknown email, and removing one also
/// drops that user from every project of the hub.
/// </summary>
public static class Hubs
{
    // SettingsAddinType: the client sends the name in the query, the number in bodies.
    private static readonly string[] AddinTypes = { "Undefined", "Revit", "AutoCad", "Tekla", "Navisworks", "AutodeskInventor" };

    public static void Map(IEndpointRouteBuilder app)
    {
        app.MapGet("/v3/hubs", HubList);
        app.MapGet("/v3/products/{productId}", (string productId) =>
        {
            lock (Store.Sync) return Store.Products.TryGetValue(productId, out var product) ? Http.Json(product.DeepClone()) : Http.NotFound("Product");
        });

        foreach (var h in Ctx.HubGroups(app))
        {
            h.MapGet("/projects", Projects);
            h.MapGet("/user_profile", UserProfile);
            h.MapPut("/user_addin_settings", SaveAddinSettings);
            h.MapGet("/featureflags", FeatureFlags);
            h.MapGet("/users", HubUsers);
            h.MapPost("/users", AddHubUser);
            h.MapDelete("/users/{userId:int}", RemoveHubUser);
        }

        foreach (var p in Ctx.ProjectGroups(app))
        {
            p.MapGet("", ProjectDetail);
            p.MapGet("/users", ProjectUsers);
            p.MapPost("/users", AddProjectUser);
            p.MapGet("/status", (HttpContext ctx, string hub, int pid) => OfProject(ctx, hub, pid, project => Json.Arr(project.Statuses)));
            p.MapGet("/issuefiltertemplate", (HttpContext ctx, string hub, int pid) => OfProject(ctx, hub, pid, project =>
                new JsonArray(project.Templates.Select(t =>
                {
                    var template = t.DeepClone().AsObject();
                    template["project"] = project.Summary(ctx.CurrentUser().Id);
                    return (JsonNode)template;
                }).ToArray())));
            p.MapGet("/teams/users", TeamUsers);
        }
    }

    private static IResult OfProject(HttpContext ctx, string hub, int pid, Func<Project, JsonNode> answer)
    {
        lock (Store.Sync)
        {
            var project = Ctx.Project(ctx, hub, pid);
            return project == null ? Http.NotFound("Project") : Http.Json(answer(project));
        }
    }

    private static IResult HubList(HttpContext ctx)
    {
        lock (Store.Sync)
        {
            var user = ctx.CurrentUser();
            return Http.Json(new JsonArray(Store.Hubs.Where(h => h.Users.ContainsKey(user.Id)).Select(h => (JsonNode)new JsonObject
            {
                ["id"] = h.Key, ["name"] = h.Name, ["author"] = Store.Users[1].Summary(), ["image"] = null,
                ["creationDate"] = h.CreationDate,
                ["regionSummary"] = new JsonObject { ["location"] = h.Location, ["apiRegionalUrl"] = ctx.Request.BaseUrl() + "/" },
                ["isUserEntraIdSsoRestricted"] = h.EntraRestrictedUsers.Contains(user.Id),
                ["restrictedTenantId"] = h.RestrictedTenantId, ["restrictedTenantDomain"] = h.RestrictedTenantDomain,
                ["requestingUserPermissions"] = new JsonObject { ["role"] = h.Users[user.Id] },
            }).ToArray()));
        }
    }

    /// <summary>statusFilter: All, or a ProjectStatus name (Active, CompletionPending, Completed).</summary>
    private static IResult Projects(HttpContext ctx, string hub)
    {
        var statusFilter = ctx.Request.Query["statusFilter"].ToString();
        lock (Store.Sync)
        {
            var user = ctx.CurrentUser();
            var projects = Store.FindHub(hub).Projects.Where(p => p.Member(user.Id) != null
                && (string.IsNullOrEmpty(statusFilter) || statusFilter.Equals("All", StringComparison.OrdinalIgnoreCase)
                    || statusFilter.Equals(p.Status, StringComparison.OrdinalIgnoreCase)));
            return Http.Json(new JsonArray(projects.Select(p => (JsonNode)p.Summary(user.Id)).ToArray()));
        }
    }

    private static IResult ProjectDetail(HttpContext ctx, string hub, int pid) => OfProject(ctx, hub, pid, p =>
    {
        var detail = p.Summary(ctx.CurrentUser().Id);
        detail["totalIssues"] = p.LiveIssues.Count();
        detail["issuesGroups"] = new JsonArray(p.LiveIssues.Select(i => i.Data.Get("group").Str()).Where(g => !string.IsNullOrEmpty(g))
            .Distinct().Order().Select(g => (JsonNode)g).ToArray());
        detail["disciplines"] = Json.Arr(p.Disciplines);
        detail["priorities"] = Json.Arr(p.Priorities);
        detail["statuses"] = Json.Arr(p.Statuses);
        detail["types"] = Json.Arr(p.Types);
        detail["phases"] = Json.Arr(p.Phases);
        detail["zones"] = Json.Arr(p.Zones);
        detail["users"] = new JsonArray(p.Members.Select(m => (JsonNode)Store.Users[m.UserId].Summary()).ToArray());
        detail["teams"] = Json.Arr(p.Teams);
        detail["projectSettings"] = p.Settings.DeepClone();
        detail["projectCustomAttributes"] = Json.Arr(p.CustomAttributes);
        detail["projectSystemAttributeNames"] = new JsonArray();
        detail["projectFileSets"] = Json.Arr(p.FileSets);
        return detail;
    });

    private static JsonObject ProjectUser(Project p, Member m) => new()
    {
        ["user"] = Store.Users[m.UserId].Summary(), ["role"] = m.Role,
        ["teams"] = Json.Arr(p.Teams.Where(t => m.TeamIds.Contains(t.Get("id").Int() ?? 0))),
        ["isReviewer"] = m.IsReviewer, ["defaultFilterTemplateId"] = m.DefaultFilterTemplateId,
    };

    private static IResult ProjectUsers(HttpContext ctx, string hub, int pid) =>
        OfProject(ctx, hub, pid, p => new JsonArray(p.Members.Select(m => (JsonNode)ProjectUser(p, m)).ToArray()));

    /// <summary>Body {UserId, ProjectRole}: adds a hub member to the project or changes the member's role.</summary>
    private static async Task<IResult> AddProjectUser(HttpContext ctx, string hub, int pid)
    {
        var body = await Http.Body(ctx.Request);
        lock (Store.Sync)
        {
            var project = Ctx.Project(ctx, hub, pid);
            if (project == null) return Http.NotFound("Project");
            var userId = body.Get("userId").Int() ?? 0;
            var role = body.Get("projectRole").Int() ?? body.Get("role").Int() ?? 0;
            if (!project.Hub.Users.ContainsKey(userId)) return Http.Bad($"User {userId} is not a member of the hub.");
            if (role is not (0 or 128 or 255)) return Http.Bad($"Unknown project role {role}.");
            var member = project.Member(userId);
            if (member == null) project.Members.Add(member = new Member { UserId = userId });
            member.Role = role;
            return Http.Json(project.Summary(userId));
        }
    }

    private static IResult TeamUsers(HttpContext ctx, string hub, int pid)
    {
        var teamIds = ctx.Request.Query["teamId"].Select(v => int.TryParse(v, out var id) ? id : 0).ToHashSet();
        return OfProject(ctx, hub, pid, p => new JsonArray(p.Members.Where(m => m.TeamIds.Any(teamIds.Contains))
            .Select(m => (JsonNode)Store.Users[m.UserId].Summary()).ToArray()));
    }

    private static JsonObject DefaultAddinSettings(int addinType) => new()
    {
        ["addinType"] = addinType,
        ["viewInModelSettings"] = new JsonObject
        {
            ["showClashPinpoint"] = true, ["elementsVisibility"] = 1, ["cameraLocation"] = 0, ["sectionBoxLocation"] = 0, ["viewType"] = 0,
        },
        ["showClashSpheresAsBillboardsInsteadOfSpheres"] = false, ["arePinpointsVisibleByDefault"] = true,
        ["filterIssueListOnSectioning"] = false, ["keepSectioningWhenFilteringIssues"] = false,
        ["excludeSpheresFromModelOnSave"] = true, ["includeViewpointViewState"] = true, ["includeClashesToIssuesViewState"] = false,
        ["clashOversizeGroupsPublishOption"] = 0, ["clashesToIssuesGroupThreshold"] = 100,
    };

    private static int? AddinType(JsonNode value)
    {
        var number = value.Int();
        if (number != null) return number >= 0 && number < AddinTypes.Length ? number : null;
        var index = Array.FindIndex(AddinTypes, t => t.Equals(value.Str(), StringComparison.OrdinalIgnoreCase));
        return index < 0 ? null : index;
    }

    private static IResult UserProfile(HttpContext ctx, string hub)
    {
        var query = ctx.Request.Query["addinType"].ToString();
        var addinType = query == "" ? 0 : AddinType(JsonValue.Create(query));
        if (addinType == null) return Http.Bad("addinType must be one of " + string.Join(", ", AddinTypes) + ".");
        lock (Store.Sync)
        {
            var user = ctx.CurrentUser();
            var profile = user.Summary();
            profile["lastWebLogin"] = null;
            profile["lastAddinLogin"] = DateTime.UtcNow;
            profile["isActivated"] = true;
            profile["userApplicationSettingsSummary"] = new JsonObject
            {
                ["showClashSpheresAsBillboardsInsteadOfSphere"] = false, ["showClashPinpoint"] = true,
                ["restoreClippingPlanes"] = true, ["restoreElementsVisibility"] = true, ["isolateElements"] = false,
            };
            profile["userAddinSettings"] = Json.Arr(user.AddinSettings.Values);
            profile["addinSettings"] = new JsonObject
            {
                ["userSettings"] = user.AddinSettings.TryGetValue(addinType.Value, out var saved) ? saved.DeepClone() : DefaultAddinSettings(addinType.Value),
                ["defaultSettings"] = DefaultAddinSettings(addinType.Value),
            };
            return Http.Json(profile);
        }
    }

    private static async Task<IResult> SaveAddinSettings(HttpContext ctx, string hub)
    {
        if (await Http.Body(ctx.Request) is not JsonObject body) return Http.Bad("A UserAddinSettings body is expected.");
        var addinType = AddinType(body.Get("addinType"));
        if (addinType is null or 0) return Http.Bad("AddinType is required.");
        lock (Store.Sync)
        {
            var settings = DefaultAddinSettings(addinType.Value);
            foreach (var (name, value) in body)
            {
                var key = settings.Select(kv => kv.Key).FirstOrDefault(k => k.Equals(name, StringComparison.OrdinalIgnoreCase)) ?? name;
                settings[key] = value?.DeepClone();
            }
            settings["addinType"] = addinType.Value;
            ctx.CurrentUser().AddinSettings[addinType.Value] = settings;
            return Http.Json(settings.DeepClone());
        }
    }

    private static IResult FeatureFlags(HttpContext ctx, string hub)
    {
        lock (Store.Sync)
        {
            if (int.TryParse(ctx.Request.Query["projectId"], out var pid) && Ctx.Project(ctx, hub, pid) == null) return Http.NotFound("Project");
            var flags = new JsonObject();
            foreach (var (name, on) in Store.FindHub(hub).FeatureFlags) flags[name] = on;
            return Http.Json(flags);
        }
    }

    private static JsonObject HubUser(Hub hub, User u) => new()
    {
        ["id"] = u.Id, ["userId"] = u.Id, ["userName"] = u.UserName, ["email"] = u.Email, ["firstName"] = u.FirstName,
        ["lastName"] = u.LastName, ["hubRole"] = hub.Users[u.Id], ["role"] = hub.Users[u.Id], ["isActivated"] = true,
    };

    private static IResult HubUsers(string hub)
    {
        lock (Store.Sync)
        {
            var h = Store.FindHub(hub);
            return Http.Json(new JsonArray(h.Users.Keys.Select(id => (JsonNode)HubUser(h, Store.Users[id])).ToArray()));
        }
    }

    /// <summary>Body {Email, HubRole}: invites a user (a new one if the email is unknown) or changes the member's hub role.</summary>
    private static async Task<IResult> AddHubUser(HttpContext ctx, string hub)
    {
        var body = await Http.Body(ctx.Request);
        var email = body.Get("email").Str();
        var role = body.Get("hubRole").Int() ?? body.Get("role").Int() ?? 0;
        if (string.IsNullOrWhiteSpace(email) || !email.Contains('@')) return Http.Bad("A valid Email is required.");
        if (role is not (0 or 255)) return Http.Bad($"Unknown hub role {role}.");
        lock (Store.Sync)
        {
            var h = Store.FindHub(hub);
            var user = Store.Users.Values.FirstOrDefault(u => u.Email.Equals(email, StringComparison.OrdinalIgnoreCase));
            if (user == null)
            {
                user = new User { Id = Store.NewId(), UserName = email, Email = email, FirstName = "", LastName = "" };
                Store.Users[user.Id] = user;
            }
            h.Users[user.Id] = role;
            return Http.Json(HubUser(h, user), 201);
        }
    }

    private static IResult RemoveHubUser(string hub, int userId)
    {
        lock (Store.Sync)
        {
            var h = Store.FindHub(hub);
            if (!h.Users.Remove(userId)) return Http.NotFound("Hub user");
            foreach (var project in h.Projects) project.Members.RemoveAll(m => m.UserId == userId);
            return Results.NoContent();
        }
    }
}
