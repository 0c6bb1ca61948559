using PriraTix.JalsaBex.Addins.Common.Models;

namespace PriraTix.JalsaBex.Addins.Common.Utils;

/// <summary>
/// Identifies a project for the Web API: by hub key (API v3) or by numeric hub id (API v2).
/// </summary>
public class ProjectApiContext
{
    /// <summary>
    /// Public contexts are always v3, with a hub key and no hub id.
    /// </summary>
    public ProjectApiContext(string hubKey, int projectId)
        : this(ApiVersion.v3, hubKey, null, projectId)
    {
    }

    /// <summary>
    /// For derived contexts that address the hub by its numeric id instead.
    /// </summary>
    protected ProjectApiContext(ApiVersion supportedApiVersion, string hubKey, int? hubId, int projectId)
    {
        SupportedApiVersion = supportedApiVersion;
        HubKey = hubKey;
        HubId = hubId;
        ProjectId = projectId;
    }

    public ApiVersion SupportedApiVersion { get; }

    public string HubKey { get; }

    public int? HubId { get; }

    public int ProjectId { get; }

    public virtual void Validate()
    {
        // Either a non-blank hub key or a hub id is enough. The project id must be positive.
        if (string.IsNullOrWhiteSpace(HubKey) && HubId is null)
            throw new InvalidOperationException("The API context has no hub.");

        if (ProjectId <= 0)
            throw new InvalidOperationException("The API context has no project.");
    }
}
