// Stand-in for the JalsaBex cloud service (not available here): 3D models (IFC upload, revisions, folders) and 2D sheets (PDF upload, revisions, file-set associations).
using System.Text.Json.Nodes;

namespace JalsaBex.WebApi;

public static class Models
{
    public static void Map(IEndpointRouteBuilder app)
    {
        foreach (var p in Ctx.ProjectGroups(app))
        {
            p.MapGet("/models", (HttpContext ctx, string hub, int pid) => WithProject(ctx, hub, pid, project =>
                Http.Json(new JsonArray(project.Models.Values.Select(m => (JsonNode)ModelSummary(m)).ToArray()))));
            p.MapGet("/models/folders", (HttpContext ctx, string hub, int pid) => WithProject(ctx, hub, pid, project => Http.Json(Json.Arr(project.ModelFolders))));
            p.MapGet("/models/{id:int}", (HttpContext ctx, string hub, int pid, int id) => WithModel(ctx, hub, pid, id, (project, model) =>
            {
                var detail = ModelSummary(model);
                detail["project"] = project.Summary(ctx.CurrentUser().Id);
                detail["revisions"] = model["revisions"].DeepClone();
                return Http.Json(detail);
            }));
            p.MapPost("/models", UploadModel);
            p.MapPut("/models/{id:int}", MoveModel);
            p.MapPost("/models/{id:int}/revisions", UploadRevision);

            p.MapPost("/sheets", UploadSheets);
            p.MapGet("/sheets", ListSheets);
            p.MapGet("/sheets/{id:int}/revisions", (HttpContext ctx, string hub, int pid, int id) =>
                WithSheet(ctx, hub, pid, id, (_, sheet) => Http.Json(Revisions(sheet))));
            p.MapPatch("/sheets/{id:int}/revisions", PatchSheetRevisions);
            p.MapGet("/filesets", (HttpContext ctx, string hub, int pid) => WithProject(ctx, hub, pid, project => Http.Json(Json.Arr(project.FileSets))));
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

    private static IResult WithModel(HttpContext ctx, string hub, int pid, int id, Func<Project, JsonObject, IResult> action) =>
        WithProject(ctx, hub, pid, p => p.Models.TryGetValue(id, out var model) ? action(p, model) : Http.NotFound("Model"));

    private static IResult WithSheet(HttpContext ctx, string hub, int pid, int id, Func<Project, JsonObject, IResult> action) =>
        WithProject(ctx, hub, pid, p => p.Sheets.TryGetValue(id, out var sheet) ? action(p, sheet) : Http.NotFound("Sheet"));

    /// <summary>Project3DModelSummaryExtended.</summary>
    private static JsonObject ModelSummary(JsonObject model)
    {
        var summary = model.DeepClone().AsObject();
        summary.Remove("revisions");
        return summary;
    }

    private static (JsonArray Disciplines, string Error) Disciplines(Project p, JsonNode metadata)
    {
        var ids = metadata.Get("labelIds").Ints() ?? new List<int>();
        var found = ids.Select(id => p.Disciplines.Find(id)).ToList();
        return found.Contains(null) ? (null, "Unknown discipline id in LabelIds.") : (Json.Arr(found), null);
    }

    private static JsonObject Revision(Upload file, int number, JsonArray disciplines) => new()
    {
        ["id"] = Store.NewId(), ["creationDate"] = DateTime.UtcNow, ["number"] = number, ["name"] = file.FileName ?? file.Name,
        ["ifcScaleFactor"] = 1.0, ["comment"] = null, ["disciplines"] = disciplines, ["size"] = file.Data.LongLength,
    };

    /// <summary>Multipart: the IFC file (its name without extension names the model) and optional "modelMetadata" {LabelIds}.</summary>
    private static async Task<IResult> UploadModel(HttpContext ctx, string hub, int pid)
    {
        var (form, files) = await Http.Multipart(ctx.Request);
        var file = files.Values.FirstOrDefault();
        if (file == null || file.Data.Length == 0) return Http.Bad("An IFC file is expected.");
        var metadata = form.JsonField("modelMetadata");
        return WithProject(ctx, hub, pid, p =>
        {
            var (disciplines, error) = Disciplines(p, metadata);
            if (error != null) return Http.Bad(error);
            var revision = Revision(file, 1, disciplines);
            var model = new JsonObject
            {
                ["id"] = Store.NewId(), ["name"] = Path.GetFileNameWithoutExtension(file.FileName ?? file.Name), ["folder"] = null,
                ["lastModificationDate"] = revision["creationDate"].DeepClone(), ["currentRevisionNumber"] = 1,
                ["disciplines"] = disciplines.DeepClone(), ["revisions"] = new JsonArray(revision),
            };
            p.Models[model["id"].Int()!.Value] = model;
            return Http.Json(ModelSummary(model), 201);
        });
    }

    /// <summary>Body Project3DModelUpdate {FolderId}: moves the model to a folder (null: to the root).</summary>
    private static async Task<IResult> MoveModel(HttpContext ctx, string hub, int pid, int id)
    {
        var folderId = (await Http.Body(ctx.Request)).Get("folderId").Int();
        return WithModel(ctx, hub, pid, id, (p, model) =>
        {
            var folder = p.ModelFolders.Find(folderId);
            if (folderId != null && folder == null) return Http.Bad($"Unknown folder id {folderId}.");
            model["folder"] = folder?.DeepClone();
            return Http.Json(ModelSummary(model));
        });
    }

    /// <summary>Multipart: the IFC file and optional "revisionMetadata" {LabelIds}; answers Project3DModelRevisionSummary.</summary>
    private static async Task<IResult> UploadRevision(HttpContext ctx, string hub, int pid, int id)
    {
        var (form, files) = await Http.Multipart(ctx.Request);
        var file = files.Values.FirstOrDefault();
        if (file == null || file.Data.Length == 0) return Http.Bad("An IFC file is expected.");
        var metadata = form.JsonField("revisionMetadata");
        return WithModel(ctx, hub, pid, id, (p, model) =>
        {
            var (disciplines, error) = Disciplines(p, metadata);
            if (error != null) return Http.Bad(error);
            if (metadata == null) disciplines = model["disciplines"].DeepClone().AsArray();
            var revision = Revision(file, (model["currentRevisionNumber"].Int() ?? 0) + 1, disciplines);
            model["revisions"].AsArray().Add(revision);
            model["currentRevisionNumber"] = revision["number"].Int();
            model["lastModificationDate"] = revision["creationDate"].DeepClone();
            model["disciplines"] = disciplines.DeepClone();
            return Http.Json(revision.DeepClone(), 201);
        });
    }

    /// <summary>Multipart: "sheetsMetadata" (Project2DSheetInput list) and the PDF; a sheet with a known UniqueId gets a new revision.</summary>
    private static async Task<IResult> UploadSheets(HttpContext ctx, string hub, int pid)
    {
        var (form, files) = await Http.Multipart(ctx.Request);
        var file = files.Values.FirstOrDefault();
        if (file == null || file.Data.Length == 0) return Http.Bad("A PDF file is expected.");
        if (form.JsonField("sheetsMetadata") is not JsonArray inputs || inputs.Count == 0) return Http.Bad("The sheetsMetadata part is required.");
        return WithProject(ctx, hub, pid, p =>
        {
            var user = ctx.CurrentUser();
            var result = new JsonArray();
            foreach (var input in inputs)
            {
                var name = input.Get("name").Str();
                if (string.IsNullOrWhiteSpace(name)) return Http.Bad("A sheet Name is required.");
                var uniqueId = input.Get("uniqueId").Str();
                var sheet = uniqueId == null ? null : p.Sheets.Values.FirstOrDefault(s => s["uniqueId"].Str() == uniqueId);
                if (sheet == null)
                {
                    sheet = new JsonObject
                    {
                        ["id"] = Store.NewId(), ["name"] = name, ["uniqueId"] = uniqueId, ["folderId"] = null, ["version"] = 0,
                        ["revisions"] = new JsonArray(),
                    };
                    p.Sheets[sheet["id"].Int()!.Value] = sheet;
                }
                var number = (sheet["version"].Int() ?? 0) + 1;
                var revision = new JsonObject
                {
                    ["id"] = Store.NewId(), ["fileInfo"] = Store.SaveBlob(ctx.Request, file.Data, "application/pdf", file.FileName ?? "sheets.pdf"),
                    ["imageInfo"] = null, ["creationDate"] = DateTime.UtcNow, ["author"] = user.Summary(), ["number"] = number,
                    ["fileSetIds"] = new JsonArray(), ["instances"] = input.Get("instances")?.DeepClone() ?? new JsonArray(),
                };
                sheet["revisions"].AsArray().Add(revision);
                sheet["name"] = name;
                sheet["version"] = number;
                sheet["activeVersionDate"] = revision["creationDate"].DeepClone();
                result.Add(new JsonObject
                {
                    ["id"] = sheet["id"].Int(), ["name"] = name, ["uniqueId"] = uniqueId, ["folderId"] = sheet["folderId"]?.DeepClone(), ["version"] = number,
                });
            }
            return Http.Json(result, 201);
        });
    }

    /// <summary>v3 Project2DSheetSummary list; FileSets (of the latest revision) only with additionalIncludes=FileSets.</summary>
    private static IResult ListSheets(HttpContext ctx, string hub, int pid)
    {
        var withFileSets = ctx.Request.Query["additionalIncludes"].ToString().Split(',').Contains("FileSets", StringComparer.OrdinalIgnoreCase);
        return WithProject(ctx, hub, pid, p => Http.Json(new JsonArray(p.Sheets.Values.Select(sheet =>
        {
            var summary = sheet.DeepClone().AsObject();
            summary.Remove("revisions");
            summary["fileSets"] = withFileSets ? sheet["revisions"].AsArray().Last()["fileSetIds"].DeepClone() : null;
            return (JsonNode)summary;
        }).ToArray())));
    }

    private static JsonArray Revisions(JsonObject sheet) => new(sheet["revisions"].AsArray().Select(r =>
    {
        var revision = r.DeepClone().AsObject();
        revision.Remove("instances");
        return (JsonNode)revision;
    }).ToArray());

    /// <summary>Body ProjectSheetRevisionsPatchInput {Associations: [{RevisionId, Operations: [replace /FileSets]}]}; a missing RevisionId means the latest revision.</summary>
    private static async Task<IResult> PatchSheetRevisions(HttpContext ctx, string hub, int pid, int id)
    {
        var body = await Http.Body(ctx.Request);
        if (body.Get("associations") is not JsonArray associations) return Http.Bad("Associations is required.");
        return WithSheet(ctx, hub, pid, id, (p, sheet) =>
        {
            var revisions = sheet["revisions"].AsArray();
            var changes = new List<(JsonNode Revision, JsonArray FileSets)>();
            foreach (var association in associations)
            {
                var revisionId = association.Get("revisionId").Int() ?? 0;
                var revision = revisionId == 0 ? revisions.Last() : revisions.FirstOrDefault(r => r["id"].Int() == revisionId);
                if (revision == null) return Http.NotFound($"Revision {revisionId}");
                foreach (var op in association.Get("operations") as JsonArray ?? new JsonArray())
                {
                    if (!string.Equals(op.Get("op").Str(), "replace", StringComparison.OrdinalIgnoreCase)
                        || !string.Equals(op.Get("path").Str()?.Trim('/'), "FileSets", StringComparison.OrdinalIgnoreCase))
                    {
                        return Http.Bad($"Only 'replace /FileSets' is supported, not '{op.Get("op").Str()} {op.Get("path").Str()}'.");
                    }
                    var ids = op.Get("value").Ints() ?? new List<int>();
                    if (ids.Any(fileSet => p.FileSets.Find(fileSet) == null)) return Http.Bad("Unknown file set id.");
                    changes.Add((revision, new JsonArray(ids.Select(i => (JsonNode)i).ToArray())));
                }
            }
            foreach (var (revision, fileSets) in changes) revision["fileSetIds"] = fileSets;
            return Http.Json(Revisions(sheet));
        });
    }
}
