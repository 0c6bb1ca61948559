using PriraTix.JalsaBex.Addins.Common.Models;

namespace PriraTix.JalsaBex.Addins.Common.Utils;

public class AutomatedTaskApiContext : ProjectApiContext
{
    public AutomatedTaskApiContext(string hubKey, int projectId, int automatedTaskId)
        : base(hubKey, projectId)
    {
        AutomatedTaskId = automatedTaskId;
    }

    /// <summary>
    /// Passes a null hub key, so the context is identified by hubId. CreateForV1 passes no hub id
    /// and project 0.
    /// </summary>
    private AutomatedTaskApiContext(ApiVersion supportedApiVersion, int? hubId, int projectId, int automatedTaskId)
        : base(supportedApiVersion, null, hubId, projectId)
    {
        AutomatedTaskId = automatedTaskId;
    }

    public int AutomatedTaskId { get; }

    /// <summary>Task scheduled by an add-in that knew only the task id.</summary>
    public static AutomatedTaskApiContext CreateForV1(int automatedTaskId) => new(ApiVersion.v1, null, 0, automatedTaskId);

    /// <summary>Task scheduled by an add-in that knew the numeric hub id.</summary>
    public static AutomatedTaskApiContext CreateForV2(int hubId, int projectId, int automatedTaskId) => new(ApiVersion.v2, hubId, projectId, automatedTaskId);
}
