// Stand-in for the JalsaBex cloud service (not available here): the issue list's filters (the "filters.*" query parameters of the Web API models' IssueFilterSerializer) and its sort expressions ("+Field", "-Field", "+custom:{id}").
using System.Text.Json.Nodes;

namespace JalsaBex.WebApi;

public static class IssueFilter
{
    /// <summary>An id filter also takes 0 for "not set"; dates come in the "R" format; Visibility is IssueVisibilityFilter (0 non-restricted, 1 restricted, 2 all).</summary>
    public static Func<IssueRec, bool> Parse(IQueryCollection q, Project p)
    {
        var tests = new List<Func<JsonObject, bool>>();
        string[] Values(string name) => q["filters." + name].Where(v => !string.IsNullOrEmpty(v)).ToArray()!;
        string One(string name) => Values(name).FirstOrDefault();

        void ById(string name, Func<JsonObject, IEnumerable<JsonNode>> refs)
        {
            var ids = Values(name).Select(v => int.TryParse(v, out var id) ? id : throw Bad($"filters.{name}: '{v}' is not an id.")).ToHashSet();
            if (ids.Count > 0) tests.Add(d => refs(d).Select(r => r?["id"].Int() ?? 0).DefaultIfEmpty(0).Any(ids.Contains));
        }

        ById("AssignedToUserIds", d => [d["assignedTo"]]);
        ById("AuthorUserIds", d => [d["author"]]);
        ById("PriorityIds", d => [d["priority"]]);
        ById("ProjectPhaseIds", d => [d["projectPhase"]]);
        ById("ProjectZoneIds", d => [d["projectZone"]]);
        ById("StatusIds", d => [d["status"]]);
        ById("TypeIds", d => [d["type"]]);
        ById("DisciplineIds", d => d["disciplines"].AsArray());
        ById("ConfidentialityIds", d => d["confidentiality"]["teams"].AsArray().Select(t => t["team"]));

        if (One("Term") is { } term)
        {
            tests.Add(d => Contains(d["title"], term) || Contains(d["description"], term) || d["number"].Int().ToString() == term.TrimStart('#'));
        }
        if (One("Description") is { } description) tests.Add(d => Contains(d["description"], description));
        var groups = Values("IssueGroups");
        if (groups.Length > 0) tests.Add(d => groups.Contains(d["group"].Str() ?? "", StringComparer.OrdinalIgnoreCase));

        DateRange("CreationDate", "creationDate");
        DateRange("DueDate", "dueDate");

        switch (One("Visibility"))
        {
            case null or "2": break;
            case "0": tests.Add(d => d["isRestricted"].Bool() != true); break;
            case "1": tests.Add(d => d["isRestricted"].Bool() == true); break;
            case var v: throw Bad($"filters.Visibility: '{v}' is not 0, 1 or 2.");
        }
        if (One("IsUnlinked") is { } unlinked)
        {
            if (!bool.TryParse(unlinked, out var onlyUnlinked)) throw Bad($"filters.IsUnlinked: '{unlinked}' is not a boolean.");
            if (onlyUnlinked) tests.Add(d => d["isUnlinked"].Bool() == true);
        }

        foreach (var filter in Values("CustomAttributes"))
        {
            var parts = filter.Split('=', 2);
            var attribute = int.TryParse(parts[0], out var id) ? p.CustomAttributes.Find(id) : null;
            if (attribute == null || parts.Length < 2) throw Bad($"filters.CustomAttributes: '{filter}' is not '{{attribute id}}={{value}}' of a project attribute.");
            JsonNode Of(JsonObject d) => d["customAttributes"].AsArray().FirstOrDefault(a => a["id"].Int() == id);
            if (attribute["type"].Int() == 1)
            {
                var valueIds = parts[1].Split(',', StringSplitOptions.RemoveEmptyEntries).Select(v => int.TryParse(v, out var x) ? x : 0).ToHashSet();
                tests.Add(d => Of(d)?["predefinedValues"]?.AsArray().Any(v => valueIds.Contains(v["id"].Int() ?? 0)) == true);
            }
            else
            {
                tests.Add(d => Contains(Of(d)?["textValue"], parts[1]));
            }
        }

        return rec => tests.All(t => t(rec.Data));

        void DateRange(string name, string key)
        {
            var start = Date(name + "Start");
            var end = Date(name + "End");
            if (start != null) tests.Add(d => d[key].Date() >= start);
            if (end != null)
            {
                var before = end.Value.TimeOfDay == TimeSpan.Zero ? end.Value.AddDays(1) : end.Value.AddTicks(1); // a bare date takes in its whole day
                tests.Add(d => d[key].Date() < before);
            }
        }

        DateTime? Date(string name) =>
            One(name) is { } text ? Json.ParseDate(text) ?? throw Bad($"filters.{name}: '{text}' is not a date.") : null;
    }

    public static List<IssueRec> Sort(List<IssueRec> issues, string sort)
    {
        sort = (sort ?? "").Trim();
        var descending = sort.StartsWith('-');
        var field = sort.TrimStart('+', '-', ' ').ToLowerInvariant();
        Func<JsonObject, object> key = field switch
        {
            "" or "number" or "custom" => d => d["number"].Int(),
            "priority" => d => d["priority"]?["order"].Int(),
            "status" => d => Issues.Name(d["status"]),
            "type" => d => Issues.Name(d["type"]),
            "zone" => d => Issues.Name(d["projectZone"]),
            "phase" => d => Issues.Name(d["projectPhase"]),
            "title" => d => d["title"].Str(),
            "assignedto" => d => Issues.Name(d["assignedTo"]),
            "creationdate" => d => d["creationDate"].Date(),
            "duedate" => d => d["dueDate"].Date(),
            "lastchanged" => d => d["lastModificationDate"].Date(),
            "isrestricted" => d => d["isRestricted"].Bool(),
            "archivedate" => _ => null, // archived issues are not listed
            _ when field.StartsWith("custom:") && int.TryParse(field["custom:".Length..], out var id) => d =>
            {
                var attribute = d["customAttributes"].AsArray().FirstOrDefault(a => a["id"].Int() == id);
                return attribute?["textValue"]?.Str() ?? Issues.Name(attribute?["predefinedValues"]?.AsArray().FirstOrDefault());
            },
            _ => throw Bad($"Unknown sort field '{sort}'."),
        };
        var ordered = descending ? issues.OrderByDescending(i => key(i.Data), Comparer) : issues.OrderBy(i => key(i.Data), Comparer);
        return ordered.ThenBy(i => i.Data["number"].Int()).ToList();
    }

    private static readonly Comparer<object> Comparer = Comparer<object>.Create((a, b) =>
        a == null ? (b == null ? 0 : -1)
        : b == null ? 1
        : a is string x && b is string y ? string.Compare(x, y, StringComparison.OrdinalIgnoreCase)
        : ((IComparable)a).CompareTo(b));

    private static bool Contains(JsonNode node, string text) => node.Str()?.Contains(text, StringComparison.OrdinalIgnoreCase) == true;

    private static BadHttpRequestException Bad(string message) => new(message);
}
