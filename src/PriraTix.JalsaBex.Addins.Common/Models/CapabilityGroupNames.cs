/*
 * Role names that Json.NET writes and reads as their names, not numbers.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PriraTix.JalsaBex.Addins.Common.Models;

[JsonConverter(typeof(StringEnumConverter))]
public enum CapabilityGroupName
{
    NoAccess,
    Reviewer,
    Editor,
    Admin,
    Reader
}
