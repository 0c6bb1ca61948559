namespace PriraTix.JalsaBex.Addins.Common.Models;

public enum DocumentIdCompareMode
{
    /// <summary>
    /// Compare unique id.
    /// </summary>
    GuidOnly,
    /// <summary>
    /// Compare unique id or filename.
    /// </summary>
    GuidOrFilename,
    /// <summary>
    /// Aliases share the values of the members above and compare equal to them.
    /// </summary>
    DocumentGuid = GuidOnly,
    DocumentUri = GuidOrFilename
}
