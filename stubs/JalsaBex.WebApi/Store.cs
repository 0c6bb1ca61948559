// Stand-in for the JalsaBex cloud service (not available here): the in-memory store, its start-up seed and the JSON helpers.
using System.Globalization;
using System.Text.Json.Nodes;

namespace JalsaBex.WebApi;

public sealed class User
{
    public int Id;
    public string UserName, Email, FirstName, LastName;
    public bool ProfileCreated = true;
    public readonly Dictionary<int, JsonObject> AddinSettings = new(); // by SettingsAddinType

    public JsonObject Summary() => new()
    {
        ["id"] = Id, ["userName"] = UserName, ["email"] = Email,
        ["firstName"] = FirstName, ["lastName"] = LastName, ["avatarUrl"] = null,
    };
}

public sealed class Member
{
    public int UserId;
    public int Role; // ProjectRole: Reader 0, Editor 128, Admin 255
    public List<int> TeamIds = new();
    public bool IsReviewer;
    public int? DefaultFilterTemplateId;
}

public sealed class Hub
{
    public int Id;
    public string Key, Name, Location;
    public bool SubscriptionActive; // only POST /_test/hubs/{hub}/subscription turns it on
    public string RestrictedTenantId, RestrictedTenantDomain;        // Microsoft Entra SSO restriction (set by a test route)
    public readonly HashSet<int> EntraRestrictedUsers = new();      // users who must sign in through that tenant first
    public DateTime CreationDate;
    public readonly Dictionary<string, bool> FeatureFlags = new();
    public readonly Dictionary<int, int> Users = new(); // user id -> HubRole (Guest 0, Admin 255)
    public readonly List<Project> Projects = new();
}

public sealed class IssueRec
{
    public JsonObject Data;            // the IssueSummary shape, viewpoints (with their comments) included
    public bool Archived;
    public readonly List<JsonObject> Comments = new();
    public readonly List<JsonObject> Attachments = new();
    public readonly List<JsonObject> History = new();
}

public sealed class Project
{
    public int Id;
    public Hub Hub;
    public string Name, Number, Status = "Active";
    public int AuthorId;
    public DateTime CreationDate;
    public List<JsonObject> Statuses = new(), Types = new(), Priorities = new(), Disciplines = new(), Phases = new(),
        Zones = new(), Teams = new(), CustomAttributes = new(), FileSets = new(), ModelFolders = new(), Templates = new();
    public JsonObject Settings = new();
    public readonly List<Member> Members = new();
    public readonly Dictionary<int, IssueRec> Issues = new();
    public int NextIssueNumber = 1;
    public readonly Dictionary<int, JsonObject> Models = new();   // Project3DModelSummaryExtended + "revisions"
    public readonly Dictionary<int, JsonObject> Sheets = new();   // Project2DSheetSummary + "revisions"
    public readonly Dictionary<int, JsonObject> Tasks = new();    // PublishAutomatedTask
    public readonly List<JsonObject> ClashLinks = new();          // {clashTestUniqueId, clashUniqueId, clashGroupUniqueId, issueId}
    public readonly List<JsonObject> ClashTests = new();

    public Member Member(int userId) => Members.FirstOrDefault(m => m.UserId == userId);
    public IEnumerable<IssueRec> LiveIssues => Issues.Values.Where(i => !i.Archived);
    public IssueRec LiveIssue(int id) => Issues.TryGetValue(id, out var i) && !i.Archived ? i : null;
    public int ClosedStatusId => Settings.Get("closedProjectIssueStatusId").Int() ?? 0;

    public JsonObject Summary(int forUserId)
    {
        var member = Member(forUserId);
        return new JsonObject
        {
            ["id"] = Id, ["name"] = Name, ["number"] = Number, ["projectStatus"] = Status,
            ["author"] = Store.Users[AuthorId].Summary(), ["image"] = null, ["creationDate"] = CreationDate,
            ["startDate"] = CreationDate, ["endDate"] = null, ["hubId"] = Hub.Id,
            ["requestingUserPermissions"] = member == null ? null : new JsonObject
            {
                ["role"] = member.Role, ["teams"] = Json.Arr(Teams.Where(t => member.TeamIds.Contains(t.Get("id").Int() ?? 0))),
                ["isReviewer"] = member.IsReviewer,
            },
        };
    }
}

public sealed record Blob(byte[] Data, string ContentType, string Name);

public static class Store
{
    public static readonly object Sync = new();
    public static readonly Dictionary<int, User> Users = new();
    public static readonly List<Hub> Hubs = new();
    public static readonly Dictionary<string, Blob> Blobs = new();
    public static readonly Dictionary<string, JsonObject> Products = new();
    public static int ThrottleRemaining, ThrottleRetryAfterSeconds = 1;
    private static int nextId = 1000;

    public static int NewId() => Interlocked.Increment(ref nextId);

    public static Hub FindHub(string keyOrId) =>
        Hubs.FirstOrDefault(h => string.Equals(h.Key, keyOrId, StringComparison.OrdinalIgnoreCase) || h.Id.ToString() == keyOrId);

    public static User FindUser(string idNameOrEmail) =>
        Users.Values.FirstOrDefault(u => u.Id.ToString() == idNameOrEmail
            || string.Equals(u.UserName, idNameOrEmail, StringComparison.OrdinalIgnoreCase)
            || string.Equals(u.Email, idNameOrEmail, StringComparison.OrdinalIgnoreCase));

    /// <summary>Stores bytes under an unguessable key; the URL (like the real service's signed blob URLs) needs no token.</summary>
    public static JsonObject SaveBlob(HttpRequest request, byte[] data, string contentType, string name, bool withThumbnail = false)
    {
        var key = Guid.NewGuid().ToString("N");
        Blobs[key] = new Blob(data, contentType ?? "application/octet-stream", name);
        var url = $"{request.Scheme}://{request.Host}{request.PathBase}/blobs/{key}";
        var attachment = new JsonObject
        {
            ["id"] = NewId(), ["name"] = name, ["size"] = data.LongLength, ["date"] = DateTime.UtcNow,
            ["url"] = url, ["urlExpiration"] = DateTime.UtcNow.AddDays(1),
        };
        if (withThumbnail)
        {
            attachment["thumbnailUrl"] = url;
            attachment["thumbnailUrlExpiration"] = DateTime.UtcNow.AddDays(1);
        }
        return attachment;
    }

    public static void Seed()
    {
        AddUser(1, "jane.doe@example.com", "Jane", "Doe");   // the user who signs in
        AddUser(2, "john.smith@example.com", "John", "Smith");
        AddUser(3, "ana.lopez@example.com", "Ana", "Lopez");

        var hub = new Hub { Id = 1, Key = "jalsabex-demo", Name = "Demo hub", Location = "canadacentral", CreationDate = new DateTime(2024, 1, 15, 0, 0, 0, DateTimeKind.Utc) };
        hub.Users[1] = 255;
        hub.Users[2] = 0;
        hub.Users[3] = 0;
        foreach (var flag in new[] { "permission-model", "ShowPublishNavisworks", "PublishFromRevit", "UnlinkedIssues" })
        {
            hub.FeatureFlags[flag] = true;
        }
        hub.FeatureFlags["ClashToIssueWorker"] = false;
        Hubs.Add(hub);

        var p = new Project { Id = 10, Hub = hub, Name = "Demo tower", Number = "DT-001", AuthorId = 1, CreationDate = hub.CreationDate.AddDays(1) };
        p.Statuses = Items(("Open", "#D32F2F", 101), ("In progress", "#F9A825", 102), ("Closed", "#388E3C", 103));
        p.Statuses.ForEach(s => s["teamsAllowedForStatus"] = new JsonArray());
        p.Types = Items(("Clash", "#1976D2", 111), ("Request for information", "#7B1FA2", 112), ("Design issue", "#00897B", 113));
        p.Priorities = Items(("Low", "#9E9E9E", 121), ("Medium", "#FB8C00", 122), ("High", "#E53935", 123));
        for (var i = 0; i < p.Priorities.Count; i++) p.Priorities[i]["order"] = i + 1;
        p.Disciplines = Items(("Architecture", null, 131), ("Structure", null, 132), ("MEP", null, 133));
        p.Phases = Items(("Design", "#5C6BC0", 141), ("Construction", "#8D6E63", 142));
        p.Zones = Items(("Level 1", "#26A69A", 151), ("Level 2", "#AB47BC", 152));
        p.Teams = Items(("Architects", null, 161), ("Engineers", null, 162));
        p.FileSets = Items(("Coordination", null, 181), ("Tender", null, 182));
        p.FileSets.ForEach(f => f["canDelete"] = true);
        p.ModelFolders = Items(("Architecture models", null, 191));
        p.Members.Add(new Member { UserId = 1, Role = 255, TeamIds = { 161 } });
        p.Members.Add(new Member { UserId = 2, Role = 128, TeamIds = { 162 } });
        p.Members.Add(new Member { UserId = 3, Role = 0 });
        p.CustomAttributes.Add(new JsonObject
        {
            ["id"] = 171, ["name"] = "Trade", ["type"] = 1, // ProjectAttributeType.Predefined
            ["projectCustomAttributeValues"] = new JsonArray(
                new JsonObject { ["id"] = 1711, ["name"] = "Electrical", ["color"] = "#FFC107" },
                new JsonObject { ["id"] = 1712, ["name"] = "Plumbing", ["color"] = "#03A9F4" }),
        });
        p.CustomAttributes.Add(new JsonObject { ["id"] = 172, ["name"] = "Reference", ["type"] = 0, ["projectCustomAttributeTextValues"] = new JsonArray() });
        p.Settings = new JsonObject
        {
            ["defaultDueDateDays"] = 7, ["closedProjectIssueStatusId"] = 103, ["defaultProjectPhaseId"] = null,
            ["defaultProjectZoneId"] = null, ["defaultProjectIssueLabelId"] = null, ["defaultProjectIssuePriorityId"] = 122,
            ["defaultProjectIssueStatusId"] = 101, ["defaultProjectIssueTypeId"] = 111, ["defaultColorAttributeProperty"] = 4,
            ["issueMandatoryAttributesZone"] = false, ["issueMandatoryAttributesPhase"] = false,
            ["issueMandatoryAttributesAssignedTo"] = false, ["issueMandatoryAttributesPriority"] = false,
            ["issueMandatoryAttributesLabel"] = false, ["issueMandatoryAttributesTeam"] = false,
            ["issueMandatoryAttributesIssueGroup"] = false, ["issueMandatoryAttributesDueDate"] = false,
            ["issueMandatoryAttributesNotify"] = false, ["issueMandatoryAttributesStatus"] = false,
            ["issueMandatoryAttributesType"] = false, ["issueMandatoryCustomAttributeId"] = new JsonArray(),
            ["defaultProjectCustomAttributes"] = new JsonArray(),
        };
        p.Templates.Add(new JsonObject
        {
            ["id"] = 201, ["name"] = "Open issues", ["isShared"] = true, ["user"] = Users[1].Summary(),
            ["issueFilterTemplate"] = new JsonObject
            {
                ["id"] = 2011, ["statusIds"] = new JsonArray(101, 102), ["direction"] = 0, ["field"] = 0,
                ["issueFilterTemplateProjectAttributeValues"] = new JsonArray(),
            },
            ["defaultReportTemplateForUsers"] = new JsonArray(), ["defaultIssueFilterTemplateForUsers"] = new JsonArray(),
        });
        hub.Projects.Add(p);
    }

    private static void AddUser(int id, string userName, string first, string last) =>
        Users[id] = new User { Id = id, UserName = userName, Email = userName, FirstName = first, LastName = last };

    private static List<JsonObject> Items(params (string Name, string Color, int Id)[] items) =>
        items.Select(i =>
        {
            var o = new JsonObject { ["id"] = i.Id, ["name"] = i.Name };
            if (i.Color != null) o["color"] = i.Color;
            return o;
        }).ToList();
}

/// <summary>Case-insensitive reading of request JSON (the client writes camelCase, Newtonsoft writes PascalCase).</summary>
public static class Json
{
    public static JsonNode Get(this JsonNode node, string name)
    {
        if (node is not JsonObject o) return null;
        if (o.TryGetPropertyValue(name, out var exact)) return exact;
        foreach (var kv in o)
        {
            if (string.Equals(kv.Key, name, StringComparison.OrdinalIgnoreCase)) return kv.Value;
        }
        return null;
    }

    public static bool Has(this JsonNode node, string name) =>
        node is JsonObject o && o.Any(kv => string.Equals(kv.Key, name, StringComparison.OrdinalIgnoreCase));

    public static int? Int(this JsonNode node)
    {
        if (node is not JsonValue v) return null;
        if (v.TryGetValue<int>(out var i)) return i;
        if (v.TryGetValue<long>(out var l)) return (int)l;
        if (v.TryGetValue<double>(out var d)) return (int)d;
        return v.TryGetValue<string>(out var s) && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out i) ? i : null;
    }

    public static string Str(this JsonNode node)
    {
        if (node is not JsonValue v) return null;
        if (v.TryGetValue<string>(out var s)) return s;
        return v.TryGetValue<DateTime>(out var d) ? d.ToString("O", CultureInfo.InvariantCulture) : v.ToJsonString();
    }

    public static bool? Bool(this JsonNode node)
    {
        if (node is not JsonValue v) return null;
        if (v.TryGetValue<bool>(out var b)) return b;
        return v.TryGetValue<string>(out var s) && bool.TryParse(s, out b) ? b : null;
    }

    public static DateTime? Date(this JsonNode node)
    {
        if (node is JsonValue v && v.TryGetValue<DateTime>(out var dt)) return dt.Kind == DateTimeKind.Local ? dt.ToUniversalTime() : DateTime.SpecifyKind(dt, DateTimeKind.Utc);
        return ParseDate(node.Str());
    }

    public static DateTime? ParseDate(string s) =>
        DateTimeOffset.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var d) ? d.UtcDateTime : null;

    public static List<int> Ints(this JsonNode node) =>
        node is JsonArray a ? a.Select(x => x.Int()).Where(x => x.HasValue).Select(x => x.Value).ToList() : null;

    public static JsonArray Arr(IEnumerable<JsonNode> items) => new(items.Select(i => i?.DeepClone()).ToArray());

    public static JsonObject Find(this IEnumerable<JsonObject> items, int? id) =>
        id == null ? null : items.FirstOrDefault(i => i.Get("id").Int() == id);
}
