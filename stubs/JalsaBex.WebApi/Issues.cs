// Stand-in for the JalsaBex cloud service (not available here): issues — list (paging, sort, filters), multipart create/update with viewpoint images, multi-edit, archive, history, comments, attachments, viewpoints.
using System.Text;
using System.Text.Json.Nodes;

namespace JalsaBex.WebApi;

public static class Issues
{
    // ChangeType numbers of the Web API models' enum.
    public const int ArchiveIssue = 0, CreateIssue = 2, AddComment = 3, AddAttachment = 4, UpdateIssue = 8, DeleteAttachment = 11,
        UpdateIssueViewpoint = 13, CreateIssueViewpoint = 14, DeleteIssueViewpoint = 15;

    // IssueCreationOperationResult numbers.
    public const int Created = 1, Updated = 2;

    public static void Map(IEndpointRouteBuilder app)
    {
        foreach (var p in Ctx.ProjectGroups(app))
        {
            p.MapGet("/issues", List);
            p.MapPatch("/issues", MultiEdit);
            p.MapPatch("/issues/archiveissues", BulkArchive);
            p.MapPost("/issues/full", Create);
            p.MapPost("/issues/{id:int}/updatefull", Update);
            p.MapGet("/issues/{id:int}", (HttpContext ctx, string hub, int pid, int id) =>
                WithIssue(ctx, hub, pid, id, (_, rec, _) => Http.Json(Detail(rec))));
            p.MapPatch("/issues/{id:int}", Archive);
            p.MapGet("/issues/{id:int}/history", (HttpContext ctx, string hub, int pid, int id) => WithIssue(ctx, hub, pid, id, (_, rec, _) =>
                Http.Json(new JsonObject { ["issueId"] = id, ["changeSets"] = Json.Arr(Enumerable.Reverse(rec.History)) })));
            p.MapPost("/issues/{id:int}/comments", AddIssueComment);
            p.MapPost("/issues/{id:int}/viewpoints/{vp:int}/comments", AddViewpointComment);
            p.MapGet("/issues/{id:int}/attachments", (HttpContext ctx, string hub, int pid, int id) =>
                WithIssue(ctx, hub, pid, id, (_, rec, _) => Http.Json(Json.Arr(rec.Attachments))));
            p.MapPost("/issues/{id:int}/attachments", UploadAttachments);
            p.MapDelete("/issues/{id:int}/attachments/{attachmentId:int}", DeleteAttachmentRoute);
            p.MapPost("/issues/{id:int}/viewpoints", CreateViewpoint);
            p.MapPut("/issues/{id:int}/viewpoints/{vp:int}", UpdateViewpoint);
            p.MapGet("/issues/{id:int}/viewpoints/{vp:int}/ElementsUrls", ElementsUrls);
        }
    }

    private static IResult WithIssue(HttpContext ctx, string hub, int pid, int id, Func<Project, IssueRec, User, IResult> action)
    {
        lock (Store.Sync)
        {
            var project = Ctx.Project(ctx, hub, pid);
            if (project == null) return Http.NotFound("Project");
            var rec = project.LiveIssue(id);
            return rec == null ? Http.NotFound("Issue") : action(project, rec, ctx.CurrentUser());
        }
    }

    // ---------- shapes ----------

    public static JsonObject Summary(IssueRec rec, bool withAttachments = false)
    {
        var summary = rec.Data.DeepClone().AsObject();
        summary["commentsCount"] = rec.Comments.Count + rec.Data["viewpoints"].AsArray().Sum(v => v["comments"]?.AsArray().Count ?? 0);
        summary["attachmentsCount"] = rec.Attachments.Count;
        if (withAttachments) summary["attachments"] = Json.Arr(rec.Attachments);
        return summary;
    }

    private static JsonObject Detail(IssueRec rec)
    {
        var detail = Summary(rec, withAttachments: true);
        detail["issueComments"] = Json.Arr(rec.Comments);
        return detail;
    }

    public static JsonObject Comment(string text, User author) => new()
    {
        ["id"] = Store.NewId(), ["comment"] = text, ["date"] = DateTime.UtcNow, ["author"] = author.Summary(),
    };

    private static JsonObject Change(string property, string oldValue, string newValue) =>
        new() { ["property"] = property, ["oldValue"] = oldValue, ["newValue"] = newValue };

    public static void AddHistory(IssueRec rec, int changeType, User author, params JsonObject[] changes) =>
        rec.History.Add(new JsonObject
        {
            ["id"] = Store.NewId(), ["changeType"] = changeType, ["creationDate"] = DateTime.UtcNow,
            ["author"] = author.Summary(), ["changes"] = new JsonArray(changes),
        });

    private static void Touch(JsonObject data, User user)
    {
        data["lastModificationAuthor"] = user.Summary();
        data["lastModificationDate"] = DateTime.UtcNow;
    }

    // ---------- issue fields ----------

    public static IssueRec NewIssue(Project p, User user, int creationSource)
    {
        var now = DateTime.UtcNow;
        JsonNode Default(List<JsonObject> items, string setting) => items.Find(p.Settings.Get(setting).Int())?.DeepClone();
        return new IssueRec
        {
            Data = new JsonObject
            {
                ["id"] = Store.NewId(), ["projectId"] = p.Id, ["number"] = 0, ["title"] = null, ["description"] = null, ["group"] = null,
                ["author"] = user.Summary(), ["assignedTo"] = null, ["lastModificationAuthor"] = user.Summary(), ["lastModificationDate"] = now,
                ["dueDate"] = null, ["creationDate"] = now, ["closingDate"] = null, ["defaultViewpointId"] = null,
                ["disciplines"] = new JsonArray(),
                ["projectPhase"] = Default(p.Phases, "defaultProjectPhaseId"), ["projectZone"] = Default(p.Zones, "defaultProjectZoneId"),
                ["priority"] = Default(p.Priorities, "defaultProjectIssuePriorityId"),
                ["status"] = Default(p.Statuses, "defaultProjectIssueStatusId"), ["type"] = Default(p.Types, "defaultProjectIssueTypeId"),
                ["confidentiality"] = new JsonObject { ["teams"] = new JsonArray() },
                ["notifyList"] = new JsonObject { ["usersToNotify"] = new JsonArray(), ["teamsToNotify"] = new JsonArray() },
                ["customAttributes"] = new JsonArray(), ["creationSource"] = creationSource, ["viewpoints"] = new JsonArray(),
                ["isRestricted"] = false, ["isUnlinked"] = false, ["viewerUrl"] = null,
            },
        };
    }

    /// <summary>Gives the new issue its number and stores it.</summary>
    public static void Commit(HttpRequest r, Project p, IssueRec rec, User user)
    {
        var number = p.NextIssueNumber++;
        rec.Data["number"] = number;
        rec.Data["viewerUrl"] = $"{r.BaseUrl()}/web/Projects/{p.Id}/Issues/{number}";
        if (rec.Data["defaultViewpointId"] == null && rec.Data["viewpoints"].AsArray().FirstOrDefault() is { } first)
        {
            rec.Data["defaultViewpointId"] = first["id"].Int();
        }
        p.Issues[rec.Data["id"].Int()!.Value] = rec;
        AddHistory(rec, CreateIssue, user);
    }

    /// <summary>IssueCreationSource (add-in) to SourceType (issue).</summary>
    public static int SourceOf(int? creationSource) => creationSource switch { 7 => 1, 6 => 2, 9 => 4, _ => 0 };

    private static readonly (string Input, string Field)[] InputFields =
    {
        ("title", "title"), ("description", "description"), ("group", "group"), ("assignedToUserId", "assignedTo"),
        ("dueDate", "dueDate"), ("projectPhaseId", "phase"), ("projectZoneId", "zone"), ("priorityId", "priority"),
        ("statusId", "status"), ("typeId", "type"), ("disciplines", "disciplines"), ("isRestricted", "isRestricted"),
    };

    /// <summary>Applies an IssueSummaryInput / IssueSummaryUpdateInput: a property sent sets the field (null clears it), one left out keeps it.</summary>
    public static string ApplyInput(Project p, JsonObject d, JsonNode input)
    {
        foreach (var (name, field) in InputFields)
        {
            if (input.Has(name) && Set(p, d, field, input.Get(name)) is { } error) return error;
        }
        if (input.Get("confidentiality") is JsonObject confidentiality && Set(p, d, "teams", confidentiality.Get("teamIds")) is { } e1) return e1;
        if (input.Get("notifyList") is JsonObject notify)
        {
            if (notify.Has("usersToNotify") && Set(p, d, "usersToNotify", notify.Get("usersToNotify")) is { } e2) return e2;
            if (notify.Has("teamsToNotify") && Set(p, d, "teamsToNotify", notify.Get("teamsToNotify")) is { } e3) return e3;
        }
        if (input.Get("customAttributes") is JsonArray attributes)
        {
            var values = attributes.Select(a => (a.Get("projectAttributeId").Int() ?? 0, a.Get("projectAttributeValueIds").Ints(), a.Get("value").Str()));
            if (SetCustomAttributes(p, d, values, replaceAll: true) is { } e4) return e4;
        }
        return string.IsNullOrWhiteSpace(d["title"].Str()) ? "Title is required." : null;
    }

    /// <summary>Sets one field from an id, ids or value; returns an error message or null.</summary>
    public static string Set(Project p, JsonObject d, string field, JsonNode value)
    {
        var oldStatus = d["status"]?["id"].Int();
        switch (field)
        {
            case "title":
            case "description":
            case "group":
                d[field] = value.Str();
                break;
            case "assignedTo":
                var userId = value.Int() ?? 0;
                if (userId != 0 && p.Member(userId) == null) return $"User {userId} is not a member of the project.";
                d["assignedTo"] = userId == 0 ? null : Store.Users[userId].Summary();
                break;
            case "dueDate":
                var due = value.Date();
                if (value != null && due == null) return "DueDate is not a date.";
                d["dueDate"] = due;
                break;
            case "phase": return SetRef(d, "projectPhase", p.Phases, value, required: false);
            case "zone": return SetRef(d, "projectZone", p.Zones, value, required: false);
            case "priority": return SetRef(d, "priority", p.Priorities, value, required: true);
            case "type": return SetRef(d, "type", p.Types, value, required: true);
            case "status":
                if (SetRef(d, "status", p.Statuses, value, required: true) is { } error) return error;
                var newStatus = d["status"]?["id"].Int();
                if (newStatus != oldStatus) d["closingDate"] = newStatus == p.ClosedStatusId ? DateTime.UtcNow : null;
                break;
            case "disciplines":
                return SetList(value, p.Disciplines, "discipline", found => d["disciplines"] = Json.Arr(found));
            case "teams":
                return SetList(value, p.Teams, "team", found => d["confidentiality"] = new JsonObject { ["teams"] = TeamRefs(found) });
            case "teamsToNotify":
                return SetList(value, p.Teams, "team", found => d["notifyList"]!["teamsToNotify"] = TeamRefs(found));
            case "usersToNotify":
                var ids = value.Ints() ?? new List<int>();
                if (ids.FirstOrDefault(id => p.Member(id) == null) is var missing and not 0) return $"User {missing} is not a member of the project.";
                d["notifyList"]!["usersToNotify"] = new JsonArray(ids.Select(id => (JsonNode)Store.Users[id].Summary()).ToArray());
                break;
            case "isRestricted":
                if (value.Bool() is { } restricted) d["isRestricted"] = restricted;
                break;
            default:
                return $"Unknown field {field}.";
        }
        return null;
    }

    private static string SetRef(JsonObject d, string key, List<JsonObject> items, JsonNode value, bool required)
    {
        var id = value.Int() ?? 0;
        if (id == 0)
        {
            if (!required) d[key] = null; // a required one keeps its value
            return null;
        }
        var item = items.Find(id);
        if (item == null) return $"Unknown {key} id {id}.";
        d[key] = item.DeepClone();
        return null;
    }

    private static string SetList(JsonNode value, List<JsonObject> items, string what, Action<List<JsonObject>> set)
    {
        var ids = value.Ints() ?? new List<int>();
        var found = ids.Select(id => items.Find(id)).ToList();
        if (found.IndexOf(null) is var i and >= 0) return $"Unknown {what} id {ids[i]}.";
        set(found);
        return null;
    }

    private static JsonArray TeamRefs(IEnumerable<JsonObject> teams) =>
        new(teams.Select(t => (JsonNode)new JsonObject { ["team"] = t.DeepClone() }).ToArray());

    /// <summary>Sets custom attribute values: predefined ones by value ids (0 or none clears), text ones by text (empty clears).</summary>
    public static string SetCustomAttributes(Project p, JsonObject d, IEnumerable<(int Id, List<int> ValueIds, string Text)> values, bool replaceAll)
    {
        var list = replaceAll ? new List<JsonNode>() : d["customAttributes"].AsArray().Select(a => a.DeepClone()).ToList();
        foreach (var (id, valueIds, text) in values)
        {
            var attribute = p.CustomAttributes.Find(id);
            if (attribute == null) return $"Unknown custom attribute id {id}.";
            list.RemoveAll(a => a.Get("id").Int() == id);
            var entry = new JsonObject { ["id"] = id, ["name"] = attribute["name"].Str(), ["isMandatory"] = false };
            if (attribute["type"].Int() == 1)
            {
                var chosen = (valueIds ?? new List<int>()).Where(v => v != 0)
                    .Select(v => attribute["projectCustomAttributeValues"].AsArray().OfType<JsonObject>().Find(v)).ToList();
                if (chosen.Contains(null)) return $"Unknown value for custom attribute {id}.";
                if (chosen.Count == 0) continue;
                entry["predefinedValues"] = Json.Arr(chosen);
            }
            else
            {
                if (string.IsNullOrEmpty(text)) continue;
                entry["textValue"] = text;
            }
            list.Add(entry);
        }
        d["customAttributes"] = new JsonArray(list.ToArray());
        return null;
    }

    internal static string Name(JsonNode n) =>
        n?["name"]?.Str() ?? (n?["firstName"] != null ? $"{n["firstName"].Str()} {n["lastName"].Str()}".Trim() : null);

    private static Dictionary<string, string> Snapshot(JsonObject d) => new()
    {
        ["Title"] = d["title"].Str(), ["Description"] = d["description"].Str(), ["Group"] = d["group"].Str(),
        ["AssignedTo"] = Name(d["assignedTo"]), ["DueDate"] = d["dueDate"].Str(), ["Phase"] = Name(d["projectPhase"]),
        ["Zone"] = Name(d["projectZone"]), ["Priority"] = Name(d["priority"]), ["Status"] = Name(d["status"]), ["Type"] = Name(d["type"]),
        ["Disciplines"] = string.Join(", ", d["disciplines"].AsArray().Select(Name)),
        ["Teams"] = string.Join(", ", d["confidentiality"]["teams"].AsArray().Select(t => Name(t["team"]))),
        ["IsRestricted"] = d["isRestricted"].Str(),
        ["CustomAttributes"] = string.Join("; ", d["customAttributes"].AsArray().Select(a =>
            $"{a["name"].Str()}: {a["textValue"]?.Str() ?? string.Join(", ", a["predefinedValues"]?.AsArray().Select(Name) ?? [])}")),
    };

    private static JsonObject[] Diff(Dictionary<string, string> before, JsonObject after) =>
        Snapshot(after).Where(kv => before[kv.Key] != kv.Value).Select(kv => Change(kv.Key, before[kv.Key], kv.Value)).ToArray();

    // ---------- viewpoints ----------

    /// <summary>A ViewpointSummary (plus its full view state) from a ViewpointInput; its image and its comment, if any.</summary>
    public static JsonObject NewViewpoint(HttpRequest r, int issueId, JsonNode input, Upload image, User user, JsonObject pinpoint = null)
    {
        var vp = new JsonObject { ["id"] = Store.NewId(), ["issueId"] = issueId, ["image"] = null, ["comments"] = new JsonArray() };
        ApplyViewpointInput(r, vp, input, image, user, pinpoint);
        return vp;
    }

    private static void ApplyViewpointInput(HttpRequest r, JsonObject vp, JsonNode input, Upload image, User user, JsonObject pinpoint = null)
    {
        if (input != null)
        {
            vp["viewType"] = input.Get("viewType").Int() ?? 0;
            vp["perspectiveCamera"] = input.Get("perspectiveCamera")?.DeepClone();
            vp["orthogonalCamera"] = input.Get("orthogonalCamera")?.DeepClone();
            var position = input.Get("pinpointPosition") ?? input.Get("manualLocation");
            vp["pinpoint"] = pinpoint ?? (position == null ? null : new JsonObject { ["name"] = null, ["position"] = position.DeepClone() });
            vp["source"] = input.Get("source").Int() ?? 0;
            vp["viewName"] = input.Get("viewName").Str();
            vp["modelName"] = input.Get("modelName").Str();
            vp["viewUniqueId"] = input.Get("viewUniqueId").Str();
            vp["wasCreatedFromSheetInstance"] = input.Get("wasCreatedFromSheetInstance").Bool() ?? false;
            vp["revitSheetUniqueId"] = input.Get("revitSheetUniqueId").Str();
            var state = input.Get("viewpointViewState") as JsonObject;
            vp["viewState"] = state?.DeepClone();
            vp["viewStateSummary"] = state == null ? null : new JsonObject
            {
                ["clipMode"] = state.Get("clipMode")?.DeepClone() ?? 0,
                ["clippingPlanes"] = state.Get("clippingPlanes")?.DeepClone() ?? new JsonArray(),
                ["sectionBox"] = state.Get("sectionBox")?.DeepClone() ?? new JsonObject { ["center"] = Origin(), ["rotation"] = Origin(), ["size"] = Origin() },
                ["hasHiddenElements"] = (state.Get("hiddenElements") as JsonArray)?.Count > 0 || (state.Get("hiddenModels") as JsonArray)?.Count > 0,
                ["hasSelectedElements"] = (state.Get("selectedElements") as JsonArray)?.Count > 0,
            };
            var comment = input.Get("comment").Get("comment").Str();
            if (!string.IsNullOrWhiteSpace(comment)) vp["comments"].AsArray().Add(Comment(comment, user));
        }
        if (image is { Data.Length: > 0 })
        {
            vp["image"] = Store.SaveBlob(r, image.Data, image.ContentType ?? "image/jpeg", image.FileName ?? "viewpoint.jpg", withThumbnail: true);
        }
    }

    private static JsonObject Origin() => new() { ["x"] = 0, ["y"] = 0, ["z"] = 0 };

    private static JsonObject FindViewpoint(IssueRec rec, int vpId) =>
        rec.Data["viewpoints"].AsArray().OfType<JsonObject>().FirstOrDefault(v => v["id"].Int() == vpId);

    // ---------- routes ----------

    private static IResult List(HttpContext ctx, string hub, int pid)
    {
        var q = ctx.Request.Query;
        var start = int.TryParse(q["startRecord"], out var s) ? Math.Max(0, s) : 0;
        var count = int.TryParse(q["returnCount"], out var c) && c > 0 ? c : 100;
        var withAttachments = q["additionalIncludes"].ToString().Split(',').Contains("Attachments", StringComparer.OrdinalIgnoreCase);
        lock (Store.Sync)
        {
            var p = Ctx.Project(ctx, hub, pid);
            if (p == null) return Http.NotFound("Project");
            var all = p.LiveIssues.ToList();
            var filter = IssueFilter.Parse(q, p);
            var sorted = IssueFilter.Sort(all.Where(filter).ToList(), q["sort"].ToString());
            string Link(int at) => at < 0 || at >= sorted.Count ? null : ctx.Request.BaseUrl() + ctx.Request.Path + QueryString.Create(
                q.Where(kv => !kv.Key.Equals("startRecord", StringComparison.OrdinalIgnoreCase))
                    .SelectMany(kv => kv.Value.Select(v => new KeyValuePair<string, string>(kv.Key, v)))
                    .Append(new KeyValuePair<string, string>("startRecord", at.ToString())));
            ctx.Response.Headers["x-pagination"] = new JsonObject
            {
                ["totalCount"] = sorted.Count, ["totalProjectIssues"] = all.Count,
                ["totalPages"] = (sorted.Count + count - 1) / count,
                ["prevLink"] = start == 0 ? null : Link(Math.Max(0, start - count)), ["nextLink"] = Link(start + count),
            }.ToJsonString();
            return Http.Json(new JsonArray(sorted.Skip(start).Take(count).Select(i => (JsonNode)Summary(i, withAttachments)).ToArray()));
        }
    }

    /// <summary>Multipart: "issueinfo" (IssueSummaryInputFull JSON) and "viewpoint_{i}" images (or a "dummyfile").</summary>
    private static async Task<IResult> Create(HttpContext ctx, string hub, int pid)
    {
        var (form, files) = await Http.Multipart(ctx.Request);
        if (form.JsonField("issueinfo") is not JsonObject info) return Http.Bad("The issueinfo part is required.");
        var viewpointInputs = (info.Get("viewpoints") as JsonArray)?.ToList() ?? new List<JsonNode>();
        lock (Store.Sync)
        {
            var p = Ctx.Project(ctx, hub, pid);
            if (p == null) return Http.NotFound("Project");
            var user = ctx.CurrentUser();

            if (info.Get("updateIssuesWithViewUniqueId").Bool() == true)
            {
                var uniqueIds = viewpointInputs.Select(v => v.Get("viewUniqueId").Str()).Where(u => !string.IsNullOrEmpty(u)).ToHashSet();
                var existing = p.LiveIssues.FirstOrDefault(i => i.Data["viewpoints"].AsArray().Any(v => uniqueIds.Contains(v["viewUniqueId"].Str() ?? "")));
                if (existing != null) return UpdateByViewUniqueId(ctx.Request, p, existing, user, info, viewpointInputs, files);
            }

            var rec = NewIssue(p, user, SourceOf(info.Get("source").Int()));
            if (ApplyInput(p, rec.Data, info) is { } error) return Http.Bad(error);
            for (var i = 0; i < viewpointInputs.Count; i++)
            {
                rec.Data["viewpoints"].AsArray().Add(NewViewpoint(ctx.Request, rec.Data["id"].Int()!.Value, viewpointInputs[i], files.GetValueOrDefault($"viewpoint_{i}"), user));
            }
            Commit(ctx.Request, p, rec, user);
            var result = Summary(rec);
            result["operationResult"] = Created;
            return Http.Json(result, 201);
        }
    }

    private static IResult UpdateByViewUniqueId(HttpRequest r, Project p, IssueRec rec, User user, JsonObject info, List<JsonNode> viewpointInputs, Dictionary<string, Upload> files)
    {
        var draft = rec.Data.DeepClone().AsObject();
        var before = Snapshot(draft);
        if (ApplyInput(p, draft, info) is { } error) return Http.Bad(error);
        for (var i = 0; i < viewpointInputs.Count; i++)
        {
            var image = files.GetValueOrDefault($"viewpoint_{i}");
            var uniqueId = viewpointInputs[i].Get("viewUniqueId").Str();
            var vp = string.IsNullOrEmpty(uniqueId) ? null : draft["viewpoints"].AsArray().OfType<JsonObject>().FirstOrDefault(v => v["viewUniqueId"].Str() == uniqueId);
            if (vp != null) ApplyViewpointInput(r, vp, viewpointInputs[i], image, user);
            else draft["viewpoints"].AsArray().Add(NewViewpoint(r, rec.Data["id"].Int()!.Value, viewpointInputs[i], image, user));
        }
        Touch(draft, user);
        rec.Data = draft;
        AddHistory(rec, UpdateIssue, user, Diff(before, draft));
        var result = Summary(rec);
        result["operationResult"] = Updated;
        return Http.Json(result);
    }

    /// <summary>Multipart: "issueinfo" (IssueInputUpdateFull JSON: IssueProperties, ViewpointsToUpdate) and "viewpoint_{i}" images.</summary>
    private static async Task<IResult> Update(HttpContext ctx, string hub, int pid, int id)
    {
        var (form, files) = await Http.Multipart(ctx.Request);
        if (form.JsonField("issueinfo") is not JsonObject info) return Http.Bad("The issueinfo part is required.");
        var props = info.Get("issueProperties") as JsonObject ?? new JsonObject();
        var toUpdate = (info.Get("viewpointsToUpdate") as JsonArray)?.ToList() ?? new List<JsonNode>();
        return WithIssue(ctx, hub, pid, id, (p, rec, user) =>
        {
            var draft = rec.Data.DeepClone().AsObject();
            var before = Snapshot(draft);
            if (ApplyInput(p, draft, props) is { } error) return Http.Bad(error);
            var viewpoints = draft["viewpoints"].AsArray();
            var viewpointChanges = new List<(int Type, string ViewName)>();

            foreach (var deleteId in props.Get("viewpointToDeleteId").Ints() ?? new List<int>())
            {
                var vp = viewpoints.OfType<JsonObject>().FirstOrDefault(v => v["id"].Int() == deleteId);
                if (vp == null) return Http.Bad($"Viewpoint {deleteId} is not on issue {id}.");
                viewpoints.Remove(vp);
                viewpointChanges.Add((DeleteIssueViewpoint, vp["viewName"].Str()));
            }
            for (var i = 0; i < toUpdate.Count; i++)
            {
                var input = toUpdate[i];
                var image = files.GetValueOrDefault($"viewpoint_{i}");
                var vp = viewpoints.OfType<JsonObject>().FirstOrDefault(v => v["id"].Int() == input.Get("id").Int());
                if (vp == null)
                {
                    vp = NewViewpoint(ctx.Request, id, null, image, user);
                    vp["viewType"] = 0;
                    viewpoints.Add(vp);
                    viewpointChanges.Add((CreateIssueViewpoint, input.Get("viewName").Str()));
                }
                else
                {
                    ApplyViewpointInput(ctx.Request, vp, null, image, user);
                    viewpointChanges.Add((UpdateIssueViewpoint, input.Get("viewName").Str()));
                }
                vp["source"] = input.Get("sourceType").Int() ?? vp["source"]?.Int() ?? 0;
                if (input.Get("viewName").Str() is { } viewName) vp["viewName"] = viewName;
                if (input.Get("modelName").Str() is { } modelName) vp["modelName"] = modelName;
            }

            var defaultId = props.Has("defaultViewpointId") ? props.Get("defaultViewpointId").Int() : draft["defaultViewpointId"].Int();
            if (defaultId != null && viewpoints.All(v => v["id"].Int() != defaultId))
            {
                if (props.Has("defaultViewpointId") && viewpointChanges.All(c => c.Type != DeleteIssueViewpoint)) return Http.Bad($"Viewpoint {defaultId} is not on issue {id}.");
                defaultId = null;
            }
            draft["defaultViewpointId"] = defaultId ?? viewpoints.FirstOrDefault()?["id"].Int();

            Touch(draft, user);
            rec.Data = draft;
            AddHistory(rec, UpdateIssue, user, Diff(before, draft));
            foreach (var (type, viewName) in viewpointChanges)
            {
                AddHistory(rec, type, user, type == DeleteIssueViewpoint ? Change("Viewpoint", viewName, null) : Change("Viewpoint", null, viewName));
            }
            var result = Summary(rec);
            result["operationResult"] = Updated;
            return Http.Json(result);
        });
    }

    /// <summary>Body IssuesPatchInput {IssueIds, Operations}: applies each "replace" operation to each issue.</summary>
    private static async Task<IResult> MultiEdit(HttpContext ctx, string hub, int pid)
    {
        var body = await Http.Body(ctx.Request);
        var ids = body.Get("issueIds").Ints();
        if (ids is not { Count: > 0 }) return Http.Bad("IssueIds is required.");
        if (body.Get("operations") is not JsonArray operations) return Http.Bad("Operations is required.");
        foreach (var op in operations)
        {
            if (!string.Equals(op.Get("op").Str(), "replace", StringComparison.OrdinalIgnoreCase))
                return Http.Bad($"Only replace operations are supported, not '{op.Get("op").Str()}'.");
        }
        lock (Store.Sync)
        {
            var p = Ctx.Project(ctx, hub, pid);
            if (p == null) return Http.NotFound("Project");
            if (ids.FirstOrDefault(i => p.LiveIssue(i) == null) is var missing and not 0) return Http.NotFound($"Issue {missing}");
            var user = ctx.CurrentUser();
            var drafts = new List<(IssueRec Rec, JsonObject Draft, Dictionary<string, string> Before)>();
            foreach (var rec in ids.Distinct().Select(p.LiveIssue))
            {
                var draft = rec.Data.DeepClone().AsObject();
                var before = Snapshot(draft);
                foreach (var op in operations)
                {
                    if (ApplyPatch(p, draft, op.Get("path").Str(), op.Get("value")) is { } error) return Http.Bad(error);
                }
                drafts.Add((rec, draft, before));
            }
            foreach (var (rec, draft, before) in drafts)
            {
                Touch(draft, user);
                rec.Data = draft;
                AddHistory(rec, UpdateIssue, user, Diff(before, draft));
            }
            return Http.Json(new JsonArray(drafts.Select(d => (JsonNode)Summary(d.Rec)).ToArray()));
        }
    }

    /// <summary>One replace on an IssuesMultiEditInfoPatch path.</summary>
    private static string ApplyPatch(Project p, JsonObject d, string path, JsonNode value)
    {
        var name = (path ?? "").Trim('/').ToLowerInvariant();
        return name switch
        {
            "assignedtouserid" => Set(p, d, "assignedTo", value),
            "duedate" => Set(p, d, "dueDate", value),
            "group" => Set(p, d, "group", value),
            "title" => string.IsNullOrWhiteSpace(value.Str()) ? "Title cannot be empty." : Set(p, d, "title", value),
            "description" => Set(p, d, "description", value),
            "labelids" => Set(p, d, "disciplines", value),
            "priorityid" => Set(p, d, "priority", value),
            "phaseid" => Set(p, d, "phase", value),
            "statusid" => Set(p, d, "status", value),
            "typeid" => Set(p, d, "type", value),
            "zoneid" => Set(p, d, "zone", value),
            "teamids" => Set(p, d, "teams", value),
            "teamstonotifyids" => Set(p, d, "teamsToNotify", value),
            "userstonotifyids" => Set(p, d, "usersToNotify", value),
            "isrestricted" => Set(p, d, "isRestricted", value),
            "customattributes" => SetCustomAttributes(p, d, (value as JsonArray ?? new JsonArray()).Select(a =>
            {
                var text = a.Get("value").Str();
                var predefined = int.TryParse(text, out var valueId) ? new List<int> { valueId } : new List<int>();
                return (a.Get("id").Int() ?? 0, predefined, text);
            }), replaceAll: false),
            _ => $"Unknown patch path '{path}'.",
        };
    }

    /// <summary>Body IssuePatchArchive {ArchiveIssue: true}: the issue is archived; later calls on it answer 404.</summary>
    private static async Task<IResult> Archive(HttpContext ctx, string hub, int pid, int id)
    {
        var body = await Http.Body(ctx.Request);
        if (body.Get("archiveIssue").Bool() != true) return Http.Bad("ArchiveIssue must be true.");
        return WithIssue(ctx, hub, pid, id, (_, rec, user) =>
        {
            rec.Archived = true;
            AddHistory(rec, ArchiveIssue, user);
            return Results.NoContent();
        });
    }

    /// <summary>Body IssuePatchArchiveIssues {IssuesIds}: archives every issue, or none when one is missing.</summary>
    private static async Task<IResult> BulkArchive(HttpContext ctx, string hub, int pid)
    {
        var body = await Http.Body(ctx.Request);
        var ids = body.Get("issuesIds").Ints() ?? body.Get("issueIds").Ints();
        if (ids is not { Count: > 0 }) return Http.Bad("IssuesIds is required.");
        lock (Store.Sync)
        {
            var p = Ctx.Project(ctx, hub, pid);
            if (p == null) return Http.NotFound("Project");
            if (ids.FirstOrDefault(i => p.LiveIssue(i) == null) is var missing and not 0) return Http.NotFound($"Issue {missing}");
            foreach (var rec in ids.Distinct().Select(p.LiveIssue).ToList())
            {
                rec.Archived = true;
                AddHistory(rec, ArchiveIssue, ctx.CurrentUser());
            }
            return Results.NoContent();
        }
    }

    private static async Task<IResult> AddIssueComment(HttpContext ctx, string hub, int pid, int id)
    {
        var text = (await Http.Body(ctx.Request)).Get("comment").Str();
        if (string.IsNullOrWhiteSpace(text)) return Http.Bad("Comment is required.");
        return WithIssue(ctx, hub, pid, id, (_, rec, user) =>
        {
            var comment = Comment(text, user);
            rec.Comments.Add(comment);
            AddHistory(rec, AddComment, user, Change("Comment", null, text));
            return Http.Json(comment.DeepClone(), 201);
        });
    }

    private static async Task<IResult> AddViewpointComment(HttpContext ctx, string hub, int pid, int id, int vp)
    {
        var text = (await Http.Body(ctx.Request)).Get("comment").Str();
        if (string.IsNullOrWhiteSpace(text)) return Http.Bad("Comment is required.");
        return WithIssue(ctx, hub, pid, id, (_, rec, user) =>
        {
            var viewpoint = FindViewpoint(rec, vp);
            if (viewpoint == null) return Http.NotFound("Viewpoint");
            var comment = Comment(text, user);
            viewpoint["comments"].AsArray().Add(comment);
            AddHistory(rec, AddComment, user, Change("Comment", null, text));
            return Http.Json(comment.DeepClone(), 201);
        });
    }

    /// <summary>Multipart, one file per attachment: answers one AttachmentUploadResult per file.</summary>
    private static async Task<IResult> UploadAttachments(HttpContext ctx, string hub, int pid, int id)
    {
        var (_, files) = await Http.Multipart(ctx.Request);
        if (files.Count == 0) return Http.Bad("No file was sent.");
        return WithIssue(ctx, hub, pid, id, (_, rec, user) =>
        {
            var results = new JsonArray();
            foreach (var file in files.Values)
            {
                var name = file.FileName ?? file.Name;
                if (file.Data.Length == 0)
                {
                    results.Add(new JsonObject { ["success"] = false, ["errorMessage"] = "The file is empty.", ["createdAttachment"] = new JsonObject { ["name"] = name } });
                    continue;
                }
                var attachment = Store.SaveBlob(ctx.Request, file.Data, file.ContentType, name);
                rec.Attachments.Add(attachment);
                AddHistory(rec, AddAttachment, user, Change(name, null, attachment["url"].Str()));
                results.Add(new JsonObject { ["success"] = true, ["errorMessage"] = null, ["createdAttachment"] = attachment.DeepClone() });
            }
            return Http.Json(results, 201);
        });
    }

    private static IResult DeleteAttachmentRoute(HttpContext ctx, string hub, int pid, int id, int attachmentId) =>
        WithIssue(ctx, hub, pid, id, (_, rec, user) =>
        {
            var attachment = rec.Attachments.Find(attachmentId);
            if (attachment == null) return Http.NotFound("Attachment");
            rec.Attachments.Remove(attachment);
            AddHistory(rec, DeleteAttachment, user, Change(attachment["name"].Str(), attachment["url"].Str(), null));
            return Results.NoContent();
        });

    /// <summary>Multipart: "viewpointInput" (ViewpointInput JSON) and the image ("viewpoint.jpg" or "viewpoint_image").</summary>
    private static async Task<IResult> CreateViewpoint(HttpContext ctx, string hub, int pid, int id)
    {
        var (form, files) = await Http.Multipart(ctx.Request);
        var input = form.JsonField("viewpointInput");
        if (input == null) return Http.Bad("The viewpointInput part is required.");
        return WithIssue(ctx, hub, pid, id, (_, rec, user) =>
        {
            var vp = NewViewpoint(ctx.Request, id, input, files.Values.FirstOrDefault(), user);
            rec.Data["viewpoints"].AsArray().Add(vp);
            rec.Data["defaultViewpointId"] ??= vp["id"].Int();
            Touch(rec.Data, user);
            AddHistory(rec, CreateIssueViewpoint, user, Change("Viewpoint", null, vp["viewName"].Str()));
            return Http.Json(vp.DeepClone(), 201);
        });
    }

    private static async Task<IResult> UpdateViewpoint(HttpContext ctx, string hub, int pid, int id, int vp)
    {
        var (form, files) = await Http.Multipart(ctx.Request);
        var input = form.JsonField("viewpointInput");
        if (input == null) return Http.Bad("The viewpointInput part is required.");
        return WithIssue(ctx, hub, pid, id, (_, rec, user) =>
        {
            var viewpoint = FindViewpoint(rec, vp);
            if (viewpoint == null) return Http.NotFound("Viewpoint");
            ApplyViewpointInput(ctx.Request, viewpoint, input, files.Values.FirstOrDefault(), user);
            Touch(rec.Data, user);
            AddHistory(rec, UpdateIssueViewpoint, user, Change("Viewpoint", null, viewpoint["viewName"].Str()));
            return Http.Json(viewpoint.DeepClone());
        });
    }

    /// <summary>Signed URLs of the viewpoint's hidden and selected elements (as <see cref="Elements"/> writes them), null when it has none.</summary>
    private static IResult ElementsUrls(HttpContext ctx, string hub, int pid, int id, int vp) =>
        WithIssue(ctx, hub, pid, id, (_, rec, _) =>
        {
            var viewpoint = FindViewpoint(rec, vp);
            if (viewpoint == null) return Http.NotFound("Viewpoint");
            var state = viewpoint["viewState"] as JsonObject;
            JsonArray List(string name) => state?.Get(name) as JsonArray;
            string Url(byte[] content, params JsonArray[] lists) => lists.All(l => l is null or { Count: 0 }) ? null
                : Store.SaveBlob(ctx.Request, content, "application/octet-stream", "elements.gz")["url"].Str();
            return Http.Json(new JsonObject
            {
                ["hiddenElementsUrl"] = Url(Elements.Hidden(List("hiddenElements"), List("hiddenModels")), List("hiddenElements"), List("hiddenModels")),
                ["selectedElementsUrl"] = Url(Elements.Selected(List("selectedElements")), List("selectedElements")),
            });
        });
}
