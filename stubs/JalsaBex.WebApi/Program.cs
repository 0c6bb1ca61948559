// Stand-in for the JalsaBex cloud service (not available here): in-memory Web API, sign-in and permissions for the add-ins' tests.
using System.Net;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using JalsaBex.WebApi;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http.Features;

var port = 5080;
var log = false;
for (var i = 0; i < args.Length; i++)
{
    string Next() => i + 1 < args.Length ? args[++i] : throw new ArgumentException($"{args[i]} needs a value.");
    switch (args[i])
    {
        case "--port": port = int.Parse(Next()); break;
        case "--token-lifetime": Identity.AccessTokenLifetime = TimeSpan.FromSeconds(int.Parse(Next())); break;
        case "--refresh-token-lifetime": Identity.RefreshTokenLifetime = TimeSpan.FromSeconds(int.Parse(Next())); break;
        case "--log": log = true; break;
        default:
            Console.Error.WriteLine($"Unknown option {args[i]}. Options: --port N (0 = any free port), --token-lifetime SECONDS, --refresh-token-lifetime SECONDS, --log");
            return 2;
    }
}

Store.Seed();

var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = Array.Empty<string>() });
builder.Logging.ClearProviders();
builder.WebHost.ConfigureKestrel(k =>
{
    k.Listen(IPAddress.Loopback, port);
    k.Limits.MaxRequestBodySize = null;
});
builder.Services.Configure<FormOptions>(o =>
{
    o.MultipartBodyLengthLimit = long.MaxValue;
    o.ValueLengthLimit = int.MaxValue;
});

var app = builder.Build();
app.Use(async (ctx, next) =>
{
    try
    {
        await next();
    }
    catch (Exception e) when (e is JsonException or BadHttpRequestException or InvalidDataException && !ctx.Response.HasStarted)
    {
        await Http.Bad(e.Message).ExecuteAsync(ctx);
    }
    catch (Exception e) when (!ctx.Response.HasStarted)
    {
        Console.Error.WriteLine(e);
        await Http.Message(500, e.Message).ExecuteAsync(ctx);
    }
    finally
    {
        if (log) Console.Error.WriteLine($"{ctx.Request.Method} {ctx.Request.Path}{ctx.Request.QueryString} -> {ctx.Response.StatusCode}");
    }
});
app.Use(Gate.Check);

Identity.Map(app);
Hubs.Map(app);
Issues.Map(app);
Clashes.Map(app);
Models.Map(app);
AutomatedTasks.Map(app);
Core.Map(app);
TestRoutes.Map(app);

app.Lifetime.ApplicationStarted.Register(() =>
{
    var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
    Console.WriteLine($"Now listening on: {address}");
});
app.Run();
return 0;

namespace JalsaBex.WebApi
{
    /// <summary>What every call passes before its route: bearer token (401), throttling (429), profile (409), hub and subscription (404/403).</summary>
    public static class Gate
    {
        private static readonly Regex HubScoped = new(@"^/(?:v[123]|core/[^/]+)/hubs/([^/]+)", RegexOptions.IgnoreCase);
        private static readonly string[] Open = { "/identity", "/_test", "/blobs", "/web" };

        public static async Task Check(HttpContext ctx, Func<Task> next)
        {
            var path = ctx.Request.Path.Value ?? "/";
            if (path == "/" || Open.Any(o => path.Equals(o, StringComparison.OrdinalIgnoreCase) || path.StartsWith(o + "/", StringComparison.OrdinalIgnoreCase)))
            {
                await next();
                return;
            }

            var refusal = Refusal(ctx, path);
            if (refusal != null)
            {
                await refusal.ExecuteAsync(ctx);
                return;
            }
            await next();
        }

        private static IResult Refusal(HttpContext ctx, string path)
        {
            var isCore = path.StartsWith("/core/", StringComparison.OrdinalIgnoreCase);
            lock (Store.Sync)
            {
                var user = Identity.Authenticate(ctx.Request);
                if (user == null)
                {
                    ctx.Response.Headers.WWWAuthenticate = "Bearer error=\"invalid_token\"";
                    return Http.Message(401, "A valid bearer access token is required.");
                }
                ctx.Items[typeof(User)] = user;

                if (!isCore && Store.ThrottleRemaining > 0)
                {
                    Store.ThrottleRemaining--;
                    ctx.Response.Headers.RetryAfter = Store.ThrottleRetryAfterSeconds.ToString();
                    return Http.Message(429, "Too many requests.");
                }

                if (!isCore && !user.ProfileCreated)
                {
                    return Http.Json(new JsonObject
                    {
                        ["code"] = "ProfileNotCreated", // ErrorStatus.ProfileNotCreated, by name
                        ["message"] = "The user profile is not created.",
                        ["websiteLoginUrl"] = $"{ctx.Request.Scheme}://{ctx.Request.Host}/web/Account/CompleteProfile",
                    }, 409);
                }

                var match = HubScoped.Match(path);
                if (match.Success)
                {
                    var hub = Store.FindHub(Uri.UnescapeDataString(match.Groups[1].Value));
                    if (hub == null || !hub.Users.ContainsKey(user.Id)) return Http.NotFound("Hub");
                    if (!hub.SubscriptionActive)
                    {
                        return Http.Json(new JsonObject
                        {
                            ["code"] = "SubscriptionIsNotActive", // ErrorStatus.SubscriptionIsNotActive, by name
                            ["message"] = $"The subscription of hub '{hub.Name}' is not active.",
                        }, 403);
                    }
                }
            }
            return null;
        }
    }

    public static class Http
    {
        private static readonly JsonSerializerOptions Readable = new() { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static IResult Json(JsonNode node, int status = 200) =>
            Results.Text(node?.ToJsonString(Readable) ?? "null", "application/json; charset=utf-8", null, status);

        public static IResult Message(int status, string message) => Json(new JsonObject { ["message"] = message }, status);

        public static IResult NotFound(string what) => Message(404, $"{what} not found.");

        public static IResult Bad(string message) => Json(new JsonObject
        {
            ["message"] = message,
            ["modelState"] = new JsonObject { ["input"] = new JsonArray(message) },
        }, 400);

        public static User CurrentUser(this HttpContext ctx) => (User)ctx.Items[typeof(User)];

        public static async Task<JsonNode> Body(HttpRequest r)
        {
            using var reader = new StreamReader(r.Body);
            var text = await reader.ReadToEndAsync();
            return string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text);
        }

        /// <summary>Reads a multipart body: its JSON fields by name and its files by field name.</summary>
        public static async Task<(IFormCollection Form, Dictionary<string, Upload> Files)> Multipart(HttpRequest r)
        {
            if (!r.HasFormContentType) throw new BadHttpRequestException("A multipart/form-data body is expected.");
            var form = await r.ReadFormAsync();
            var files = new Dictionary<string, Upload>(StringComparer.OrdinalIgnoreCase);
            foreach (var file in form.Files)
            {
                using var buffer = new MemoryStream();
                await file.CopyToAsync(buffer);
                files.TryAdd(file.Name ?? file.FileName, new Upload(file.Name, file.FileName, file.ContentType, buffer.ToArray()));
            }
            return (form, files);
        }

        public static JsonNode JsonField(this IFormCollection form, string name) =>
            form.TryGetValue(name, out var value) && !string.IsNullOrWhiteSpace(value) ? JsonNode.Parse(value.ToString()) : null;

        public static string BaseUrl(this HttpRequest r) => $"{r.Scheme}://{r.Host}{r.PathBase}";
    }

    public sealed record Upload(string Name, string FileName, string ContentType, byte[] Data);

    /// <summary>Route helpers: the API versions the client formats into paths, and project lookup for the signed-in user.</summary>
    public static class Ctx
    {
        public static readonly string[] Versions = { "v1", "v2", "v3" };

        public static RouteGroupBuilder[] ProjectGroups(IEndpointRouteBuilder app) =>
            Versions.Select(v => app.MapGroup($"/{v}/hubs/{{hub}}/projects/{{pid:int}}")).ToArray();

        public static RouteGroupBuilder[] HubGroups(IEndpointRouteBuilder app) =>
            Versions.Select(v => app.MapGroup($"/{v}/hubs/{{hub}}")).ToArray();

        /// <summary>The project if the signed-in user is a member of it. Call under Store.Sync.</summary>
        public static Project Project(HttpContext ctx, string hub, int pid)
        {
            var project = Store.FindHub(hub)?.Projects.FirstOrDefault(p => p.Id == pid);
            return project?.Member(ctx.CurrentUser().Id) != null ? project : null;
        }
    }
}
