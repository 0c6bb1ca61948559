// Stand-in for the JalsaBex cloud service (not available here): Navisworks clashes to issues (single JSON or zip batch), clash-test issue statuses, clash tests.
using System.IO.Compression;
using System.Text.Json.Nodes;

namespace JalsaBex.WebApi;

/// <summary>
/// Turns Navisworks clash groups into issues. Single and Batch hand each IssueWithClash and its
/// snapshots, keyed by file name without regard to case, to Publish under Store.Sync. Publish looks
/// in ClashLinks for a link in the same test that matches the group id or any clash id. If it finds
/// one, it updates that issue unless the issue is archived. If not, it either skips a closed clash
/// when asked to or builds a new issue with viewpoints for the group and each clash, commits it and
/// records links. Batch stops at the first failing folder, and folders published before it stay
/// stored. Statuses reports the issue of each clash's latest link.
/// </summary>
public static class Clashes
{
    // IssueCreationOperationResult numbers.
    private const int Created = 1, Updated = 2, NothingBecauseIsArchived = 4, NothingBecauseSkippingClosedIssueCreation = 6,
        CreatedWithGroupViewpointAndFirstClash = 9;

    public static void Map(IEndpointRouteBuilder app)
    {
        foreach (var p in Ctx.ProjectGroups(app))
        {
            p.MapPost("/clashes/single", Single);
            p.MapPost("/clashes", Batch);
            p.MapGet("/clashtests/{testId}", Statuses);
            p.MapGet("/clashtests", (HttpContext ctx, string hub, int pid) => WithProject(ctx, hub, pid, project => Http.Json(Json.Arr(project.ClashTests))));
            p.MapPatch("/clashtests", PatchClashTests);
        }
    }

    private static IResult WithProject(HttpContext ctx, string hub, int pid, Func<Project, IResult> action)
    {
        lock (Store.Sync)
        {
            var project = Ctx.Project(ctx, hub, pid);
            return project == null ? Http.NotFound("Project") : action(project);
        }
    }

    /// <summary>Body SingleIssueWithClashesAndViewpoints {OperationId, Issue: {IssueWithClash, ViewpointsSnapshots: [{Filename, Snapshot}]}}; answers an IssueCreationOperationResult number.</summary>
    private static async Task<IResult> Single(HttpContext ctx, string hub, int pid)
    {
        var body = await Http.Body(ctx.Request);
        var issue = body.Get("issue");
        var issueWithClash = issue.Get("issueWithClash");
        if (issueWithClash.Get("clashGroup") == null) return Http.Bad("Issue.IssueWithClash.ClashGroup is required.");
        var snapshots = (issue.Get("viewpointsSnapshots") as JsonArray ?? new JsonArray())
            .Where(s => s.Get("filename").Str() != null && s.Get("snapshot").Str() != null)
            .ToDictionary(s => s.Get("filename").Str(), s => Convert.FromBase64String(s.Get("snapshot").Str()), StringComparer.OrdinalIgnoreCase);
        return WithProject(ctx, hub, pid, p => Publish(ctx, p, issueWithClash, snapshots) is var (result, error) && error != null
            ? Http.Bad(error)
            : Http.Json(JsonValue.Create(result)));
    }

    /// <summary>Multipart zip(s) of "IssueWithClash{i}/IssueWithClash{i}.json" plus that folder's "{uniqueId}.jpg" snapshots; handled at once.</summary>
    private static async Task<IResult> Batch(HttpContext ctx, string hub, int pid)
    {
        var (_, files) = await Http.Multipart(ctx.Request);
        if (files.Count == 0) return Http.Bad("A zip file is expected.");
        var folders = new List<(JsonNode IssueWithClash, Dictionary<string, byte[]> Snapshots)>();
        foreach (var file in files.Values)
        {
            using var zip = new ZipArchive(new MemoryStream(file.Data), ZipArchiveMode.Read);
            foreach (var folder in zip.Entries.Where(e => e.FullName.Contains('/')).GroupBy(e => e.FullName[..e.FullName.LastIndexOf('/')]))
            {
                var json = folder.FirstOrDefault(e => e.Name.EndsWith(".json", StringComparison.OrdinalIgnoreCase));
                if (json == null) continue;
                var snapshots = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
                foreach (var entry in folder.Where(e => e != json))
                {
                    using var buffer = new MemoryStream();
                    await using (var stream = entry.Open()) await stream.CopyToAsync(buffer);
                    snapshots[entry.Name] = buffer.ToArray();
                }
                await using var jsonStream = json.Open();
                folders.Add((await JsonNode.ParseAsync(jsonStream), snapshots));
            }
        }
        return WithProject(ctx, hub, pid, p =>
        {
            foreach (var (issueWithClash, snapshots) in folders)
            {
                if (Publish(ctx, p, issueWithClash, snapshots).Error is { } error) return Http.Bad(error);
            }
            return Http.Json(new JsonObject { ["operationId"] = Guid.NewGuid().ToString() });
        });
    }

    /// <summary>Creates the clash group's issue, or updates the issue already made from that group or one of its clashes.</summary>
    private static (int Result, string Error) Publish(HttpContext ctx, Project p, JsonNode issueWithClash, Dictionary<string, byte[]> snapshots)
    {
        var user = ctx.CurrentUser();
        var group = issueWithClash.Get("clashGroup");
        var testId = group.Get("clashTestUniqueId").Str();
        var groupId = group.Get("uniqueId").Str();
        var clashes = (group.Get("clashes") as JsonArray)?.ToList() ?? new List<JsonNode>();
        if (group.Get("publishGroupViewpointAndFirstClash").Bool() == true) clashes = clashes.Take(1).ToList();
        bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        var link = p.ClashLinks.FirstOrDefault(l => Same(l["clashTestUniqueId"].Str(), testId)
            && ((groupId != null && Same(l["clashGroupUniqueId"].Str(), groupId)) || clashes.Any(c => Same(c.Get("uniqueId").Str(), l["clashUniqueId"].Str()))));
        if (link != null)
        {
            var existing = p.Issues[link["issueId"].Int()!.Value];
            if (existing.Archived) return (NothingBecauseIsArchived, null);
            var draft = existing.Data.DeepClone().AsObject();
            var statusId = group.Get("mustCloseAssociatedIssue").Bool() == true ? p.ClosedStatusId
                : group.Get("updateIssueToDefaultProjectStatus").Bool() == true ? p.Settings["defaultProjectIssueStatusId"].Int() : null;
            if (statusId != null) Issues.Set(p, draft, "status", statusId);
            existing.Data = draft;
            AddLinks(p, testId, groupId, clashes, existing);
            Issues.AddHistory(existing, Issues.UpdateIssue, user);
            return (Updated, null);
        }

        if (group.Get("isClashClosed").Bool() == true && group.Get("skipIssueCreationForClosedClashes").Bool() == true)
        {
            return (NothingBecauseSkippingClosedIssueCreation, null);
        }

        var rec = Issues.NewIssue(p, user, 2); // SourceType.Navisworks
        if (Issues.ApplyInput(p, rec.Data, issueWithClash.Get("issue") ?? new JsonObject()) is { } error) return (0, error);
        if (group.Get("mustCloseAssociatedIssue").Bool() == true) Issues.Set(p, rec.Data, "status", p.ClosedStatusId);
        var issueId = rec.Data["id"].Int()!.Value;
        var viewpoints = rec.Data["viewpoints"].AsArray();
        Upload Snapshot(string uniqueId) =>
            uniqueId != null && snapshots.TryGetValue(uniqueId + ".jpg", out var data) ? new Upload(uniqueId, uniqueId + ".jpg", "image/jpeg", data) : null;

        if (group.Get("viewpoint") is { } groupViewpoint) viewpoints.Add(Issues.NewViewpoint(ctx.Request, issueId, groupViewpoint, Snapshot(groupId), user));
        foreach (var comment in group.Get("comments") as JsonArray ?? new JsonArray())
        {
            rec.Comments.Add(Issues.Comment(comment.Get("content").Str(), user));
        }
        foreach (var clash in clashes)
        {
            var pinpoint = new JsonObject
            {
                ["name"] = clash.Get("name").Str(), ["position"] = clash.Get("position")?.DeepClone(),
                ["element1"] = clash.Get("element1")?.DeepClone(), ["element2"] = clash.Get("element2")?.DeepClone(),
            };
            var vp = Issues.NewViewpoint(ctx.Request, issueId, clash.Get("viewpoint") ?? new JsonObject(), Snapshot(clash.Get("uniqueId").Str()), user, pinpoint);
            foreach (var comment in clash.Get("comments") as JsonArray ?? new JsonArray())
            {
                vp["comments"].AsArray().Add(Issues.Comment(comment.Get("content").Str(), user));
            }
            viewpoints.Add(vp);
        }
        Issues.Commit(ctx.Request, p, rec, user);
        AddLinks(p, testId, groupId, clashes, rec);
        return (group.Get("publishGroupViewpointAndFirstClash").Bool() == true ? CreatedWithGroupViewpointAndFirstClash : Created, null);
    }

    private static void AddLinks(Project p, string testId, string groupId, List<JsonNode> clashes, IssueRec rec)
    {
        foreach (var clash in clashes.DefaultIfEmpty(null))
        {
            var clashId = clash?.Get("uniqueId").Str();
            if (p.ClashLinks.Any(l => l["clashTestUniqueId"].Str() == testId && l["clashUniqueId"].Str() == clashId && l["clashGroupUniqueId"].Str() == groupId)) continue;
            p.ClashLinks.Add(new JsonObject
            {
                ["clashTestUniqueId"] = testId, ["clashGroupUniqueId"] = groupId, ["clashUniqueId"] = clashId, ["issueId"] = rec.Data["id"].Int(),
            });
        }
    }

    /// <summary>One ClashIssueStatuses per clash published from the test, from its latest link (any GUID format the client sends).</summary>
    private static IResult Statuses(HttpContext ctx, string hub, int pid, string testId) => WithProject(ctx, hub, pid, p =>
    {
        string Normal(string id) => Guid.TryParse(id, out var g) ? g.ToString() : id?.ToLowerInvariant();
        return Http.Json(new JsonArray(p.ClashLinks
            .Where(l => Normal(l["clashTestUniqueId"].Str()) == Normal(testId) && l["clashUniqueId"] != null)
            .GroupBy(l => Normal(l["clashUniqueId"].Str())).Select(links => links.Last())
            .Select(l =>
            {
                var rec = p.Issues[l["issueId"].Int()!.Value];
                return (JsonNode)new JsonObject
                {
                    ["clashTestUniqueId"] = l["clashTestUniqueId"].Str(), ["clashUniqueId"] = l["clashUniqueId"].Str(),
                    ["issueId"] = rec.Data["id"].Int(), ["issueProjectId"] = p.Id,
                    ["issueIsClosed"] = rec.Data["status"]?["id"].Int() == p.ClosedStatusId,
                    ["issueIsUnlinked"] = rec.Data["isUnlinked"].Bool() == true, ["issueIsArchived"] = rec.Archived,
                };
            }).ToArray()));
    });

    /// <summary>Body {clashTests: [...]}: stores each clash test, replacing the one with the same Guid/UniqueId/Id.</summary>
    private static async Task<IResult> PatchClashTests(HttpContext ctx, string hub, int pid)
    {
        var body = await Http.Body(ctx.Request);
        if (body.Get("clashTests") is not JsonArray tests) return Http.Bad("clashTests is required.");
        return WithProject(ctx, hub, pid, p =>
        {
            static string Key(JsonNode t) => (t.Get("guid") ?? t.Get("uniqueId") ?? t.Get("id")).Str();
            foreach (var test in tests.OfType<JsonObject>())
            {
                p.ClashTests.RemoveAll(existing => Key(existing) != null && Key(existing) == Key(test));
                p.ClashTests.Add(test.DeepClone().AsObject());
            }
            return Http.Json(Json.Arr(p.ClashTests));
        });
    }
}
