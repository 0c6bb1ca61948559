// Stand-in for the JalsaBex cloud service (not available here): routes only tests call (subscription, Entra restriction, profile, throttling, flags, products), signed blob URLs and web-site placeholders.
using System.Net;
using System.Text.Json.Nodes;

namespace JalsaBex.WebApi;

public static class TestRoutes
{
    public static void Map(IEndpointRouteBuilder app)
    {
        app.MapGet("/", () => Results.Text("JalsaBex cloud service stand-in. See README.md next to its code for its routes.\n"));

        var t = app.MapGroup("/_test");
        t.MapPost("/hubs/{hub}/subscription", (string hub) => SetSubscription(hub, true));
        t.MapDelete("/hubs/{hub}/subscription", (string hub) => SetSubscription(hub, false));
        t.MapPut("/hubs/{hub}/featureflags", async (HttpRequest r, string hub) =>
        {
            if (await Http.Body(r) is not JsonObject flags) return Http.Bad("A JSON object of flag names and booleans is expected.");
            lock (Store.Sync)
            {
                var h = Store.FindHub(hub);
                if (h == null) return Http.NotFound("Hub");
                foreach (var (name, value) in flags) h.FeatureFlags[name] = value.Bool() ?? false;
                var all = new JsonObject();
                foreach (var (name, on) in h.FeatureFlags) all[name] = on;
                return Http.Json(all);
            }
        });
        t.MapPost("/hubs/{hub}/entra-restriction", async (HttpRequest r, string hub) =>
        {
            var body = await Http.Body(r);
            var tenantId = body.Get("tenantId").Str();
            if (string.IsNullOrEmpty(tenantId)) return Http.Bad("tenantId is required.");
            lock (Store.Sync)
            {
                var h = Store.FindHub(hub);
                var user = Store.FindUser(body.Get("user").Str() ?? Identity.SignedInUserId.ToString());
                if (h == null || user == null) return Http.NotFound(h == null ? "Hub" : "User");
                h.RestrictedTenantId = tenantId;
                h.RestrictedTenantDomain = body.Get("tenantDomain").Str();
                h.EntraRestrictedUsers.Add(user.Id);
                return Http.Json(new JsonObject { ["hub"] = h.Key, ["restrictedTenantId"] = tenantId, ["user"] = user.UserName });
            }
        });
        t.MapDelete("/hubs/{hub}/entra-restriction", (string hub) =>
        {
            lock (Store.Sync)
            {
                var h = Store.FindHub(hub);
                if (h == null) return Http.NotFound("Hub");
                h.EntraRestrictedUsers.Clear();
                h.RestrictedTenantId = h.RestrictedTenantDomain = null;
                return Results.NoContent();
            }
        });
        t.MapPost("/users/{user}/profile-not-created", (string user) => SetProfileCreated(user, false));
        t.MapDelete("/users/{user}/profile-not-created", (string user) => SetProfileCreated(user, true));
        t.MapPost("/throttle", (int count, int? retryAfter) =>
        {
            lock (Store.Sync)
            {
                Store.ThrottleRemaining = Math.Max(0, count);
                Store.ThrottleRetryAfterSeconds = Math.Max(1, retryAfter ?? 1);
                return Http.Json(new JsonObject { ["count"] = Store.ThrottleRemaining, ["retryAfter"] = Store.ThrottleRetryAfterSeconds });
            }
        });
        t.MapPut("/products/{productId}", async (HttpRequest r, string productId) =>
        {
            if (await Http.Body(r) is not JsonObject product) return Http.Bad("A ProductVersionInformation object is expected.");
            product["productId"] = productId;
            lock (Store.Sync) Store.Products[productId] = product;
            return Http.Json(product.DeepClone());
        });

        app.MapGet("/blobs/{key}", (string key) =>
        {
            lock (Store.Sync)
            {
                return Store.Blobs.TryGetValue(key, out var blob) ? Results.File(blob.Data, blob.ContentType, blob.Name) : Http.NotFound("Blob");
            }
        });
        // TenantLoginUrlBuilder's page: "signs in to the Entra tenant", then continues to the add-in's authorize address.
        app.MapGet("/web/{culture}/Account/TenantLogin", (HttpRequest r, string tenantId, string returnUrl) =>
        {
            if (string.IsNullOrEmpty(tenantId) || !Uri.TryCreate(returnUrl, UriKind.Absolute, out var next)
                || next.Authority != r.Host.Value || !next.AbsolutePath.EndsWith("/identity/connect/authorize", StringComparison.OrdinalIgnoreCase))
            {
                return Http.Bad("tenantId and a returnUrl to this identity server's authorize endpoint are required.");
            }
            return Results.Redirect(Microsoft.AspNetCore.WebUtilities.QueryHelpers.AddQueryString(returnUrl, "acr_values", "tenant:" + tenantId));
        });
        app.MapGet("/web/{**path}", (string path) => Results.Content(
            $"<html><body><p>JalsaBex web site stand-in: /{WebUtility.HtmlEncode(path)}</p></body></html>", "text/html"));
    }

    private static IResult SetSubscription(string hub, bool active)
    {
        lock (Store.Sync)
        {
            var h = Store.FindHub(hub);
            if (h == null) return Http.NotFound("Hub");
            h.SubscriptionActive = active;
            return Http.Json(new JsonObject { ["hub"] = h.Key, ["subscriptionActive"] = active });
        }
    }

    private static IResult SetProfileCreated(string user, bool created)
    {
        lock (Store.Sync)
        {
            var u = Store.FindUser(user);
            if (u == null) return Http.NotFound("User");
            u.ProfileCreated = created;
            return Http.Json(new JsonObject { ["user"] = u.UserName, ["profileCreated"] = created });
        }
    }
}
