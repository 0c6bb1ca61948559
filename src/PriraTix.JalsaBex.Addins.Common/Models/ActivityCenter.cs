/*
 * Serialized as strings through SafeStringEnumConverter; Unknown is the first value and thus the
 * default.
 */
using PriraTix.JalsaBex.Addins.Common.ValueConverters;
using Newtonsoft.Json;

namespace PriraTix.JalsaBex.Addins.Common.Models;

[JsonConverter(typeof(SafeStringEnumConverter))]
public enum ActivityCenter
{
    Unknown,
    Rfi,
    Submittal,
    ChangeManagement,
    Issue,
    Viewer,
    DocumentControl,
    FileManager,
    ShareCenter,
    Email
}
