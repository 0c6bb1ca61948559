// Stand-in for the JalsaBex core permissions service (not available here): a project member's capabilities by activity centre, from the member's project role.
using System.Text.Json.Nodes;

namespace JalsaBex.WebApi;

public static class Core
{
    public static void Map(IEndpointRouteBuilder app)
    {
        // {dataCenter}: whatever the client formats into BaseCoreServiceAddress ("…/core/{0}").
        app.MapGet("/core/{dataCenter}/hubs/{hub}/projects/{pid:int}/users/{userId}/capabilities", Capabilities);
    }

    /// <summary>ProjectUserCapabilityDto; {userId} is the user's id, user name (the token's sub) or email. 403 when the user is not in the project.</summary>
    private static IResult Capabilities(HttpContext ctx, string hub, int pid, string userId)
    {
        lock (Store.Sync)
        {
            var project = Store.FindHub(hub)?.Projects.FirstOrDefault(p => p.Id == pid);
            if (project == null) return Http.NotFound("Project");
            if (project.Member(ctx.CurrentUser().Id) == null) return Http.Message(403, "You are not a member of this project.");
            var user = Store.FindUser(userId);
            var member = user == null ? null : project.Member(user.Id);
            if (member == null) return Http.Message(403, "The user is not a member of this project.");

            var issue = new List<string> { "can_view_issue" };
            var viewer = new List<string> { "can_view_model" };
            if (member.Role >= 128)
            {
                issue.AddRange(new[] { "can_create_issue", "can_edit_issue" });
                viewer.Add("add_models_sheets");
            }
            if (member.Role == 255) issue.Add("can_archive_issue");

            JsonObject Group(string activityCenter, IEnumerable<string> capabilities) => new()
            {
                ["activityCenter"] = activityCenter, // ActivityCenter, by name (the add-ins read it with a string-enum converter)
                ["capabilities"] = new JsonArray(capabilities.Select(c => (JsonNode)c).ToArray()),
            };
            return Http.Json(new JsonObject
            {
                ["userId"] = user.UserName, ["projectId"] = pid,
                ["activityCenters"] = new JsonArray(Group("Issue", issue), Group("Viewer", viewer)),
            });
        }
    }
}
