// Stand-in for the JalsaBex cloud service (not available here): scheduled publish tasks — create, get, start, complete, failed, delete.
using System.Text.Json.Nodes;

namespace JalsaBex.WebApi;

/// <summary>
/// Keeps scheduled publish tasks as JSON objects in each project's Tasks dictionary. Create and
/// WithTask find the project and change tasks while holding Store.Sync, and replies carry deep
/// copies of the stored objects. Start, complete and failed set the status and append a history
/// entry through Record, and complete answers 409 unless the task is InProgress. Delete only flags
/// isDeleted, which hides a task from start, complete and failed but not from get or delete.
/// </summary>
public static class AutomatedTasks
{
    // StatusType numbers of the Web API models' enum.
    private const int Upcoming = 0, InProgress = 2, Done = 3, Error = 4;

    public static void Map(IEndpointRouteBuilder app)
    {
        foreach (var p in Ctx.ProjectGroups(app))
        {
            var t = p.MapGroup("/automatedtasks/publish");
            t.MapPost("", Create);
            t.MapGet("/{id:int}", (HttpContext ctx, string hub, int pid, int id) => WithTask(ctx, hub, pid, id, task => Http.Json(task.DeepClone()), allowDeleted: true));
            t.MapDelete("/{id:int}", (HttpContext ctx, string hub, int pid, int id) => WithTask(ctx, hub, pid, id, task =>
            {
                task["isDeleted"] = true;
                return Results.NoContent();
            }, allowDeleted: true));
            t.MapPost("/{id:int}/start", (HttpContext ctx, string hub, int pid, int id) => WithTask(ctx, hub, pid, id, task =>
            {
                task["lastRunDate"] = DateTime.UtcNow;
                return Record(task, InProgress, "Publish started.");
            }));
            t.MapPost("/{id:int}/complete", Complete);
            t.MapPost("/{id:int}/failed", Failed);
        }
    }

    private static IResult WithTask(HttpContext ctx, string hub, int pid, int id, Func<JsonObject, IResult> action, bool allowDeleted = false)
    {
        lock (Store.Sync)
        {
            var project = Ctx.Project(ctx, hub, pid);
            if (project == null) return Http.NotFound("Project");
            if (!project.Tasks.TryGetValue(id, out var task) || (!allowDeleted && task["isDeleted"].Bool() == true)) return Http.NotFound("Automated task");
            return action(task);
        }
    }

    private static IResult Record(JsonObject task, int status, string message)
    {
        task["status"] = status;
        task["history"].AsArray().Add(new JsonObject { ["date"] = DateTime.UtcNow, ["status"] = status, ["message"] = message });
        return Http.Json(task.DeepClone());
    }

    /// <summary>Body CreateIfcPublishTask (Name, GeneralConfig, IfcConfig, SheetConfig, Frequency, the triggers); answers the PublishAutomatedTask.</summary>
    private static async Task<IResult> Create(HttpContext ctx, string hub, int pid)
    {
        var body = await Http.Body(ctx.Request);
        var name = body.Get("name").Str();
        if (string.IsNullOrWhiteSpace(name)) return Http.Bad("Name is required.");
        lock (Store.Sync)
        {
            var p = Ctx.Project(ctx, hub, pid);
            if (p == null) return Http.NotFound("Project");
            var id = Store.NewId();
            var task = new JsonObject
            {
                ["id"] = id, ["guid"] = Guid.NewGuid().ToString(), ["name"] = name, ["taskType"] = body.Get("taskType")?.DeepClone(),
                ["frequency"] = body.Get("frequency").Int() ?? 0, ["status"] = Upcoming,
                ["hubKey"] = p.Hub.Key, ["hubId"] = p.Hub.Id, ["projectId"] = p.Id, ["isDeleted"] = false,
                ["creationDate"] = DateTime.UtcNow, ["author"] = ctx.CurrentUser().Summary(), ["lastRunDate"] = null,
                ["oneTimeTrigger"] = body.Get("oneTimeTrigger")?.DeepClone(), ["dailyTrigger"] = body.Get("dailyTrigger")?.DeepClone(),
                ["weeklyTrigger"] = body.Get("weeklyTrigger")?.DeepClone(), ["monthlyDaysTrigger"] = body.Get("monthlyDaysTrigger")?.DeepClone(),
                ["monthlyOnTrigger"] = body.Get("monthlyOnTrigger")?.DeepClone(),
                ["publishTask"] = new JsonObject
                {
                    ["generalConfig"] = body.Get("generalConfig").Str(), ["ifcConfig"] = body.Get("ifcConfig").Str(), ["sheetConfig"] = body.Get("sheetConfig").Str(),
                },
                ["history"] = new JsonArray(),
            };
            p.Tasks[id] = task;
            return Http.Json(task.DeepClone(), 201);
        }
    }

    /// <summary>Body AutomatedTaskHistoryEntryWithUpdateInput {Guid, Message, GeneralConfig}: a started task is done; a GeneralConfig replaces the stored one.</summary>
    private static async Task<IResult> Complete(HttpContext ctx, string hub, int pid, int id)
    {
        var body = await Http.Body(ctx.Request);
        return WithTask(ctx, hub, pid, id, task =>
        {
            if (task["status"].Int() != InProgress) return Http.Message(409, "The task was not started.");
            if (body.Get("generalConfig").Str() is { } generalConfig) task["publishTask"]!["generalConfig"] = generalConfig;
            return Record(task, Done, body.Get("message").Str() ?? "Publish succeeded.");
        });
    }

    /// <summary>Body AutomatedTaskHistoryData {Guid, Message}.</summary>
    private static async Task<IResult> Failed(HttpContext ctx, string hub, int pid, int id)
    {
        var body = await Http.Body(ctx.Request);
        return WithTask(ctx, hub, pid, id, task => Record(task, Error, body.Get("message").Str() ?? "Publish failed."));
    }
}
