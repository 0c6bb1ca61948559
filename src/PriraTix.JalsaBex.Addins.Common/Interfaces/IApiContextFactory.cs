/*
 * Creates API context objects for the project, the hub, or a specific automated task or issue by
 * its id.
 */
using PriraTix.JalsaBex.Addins.Common.Utils;

namespace PriraTix.JalsaBex.Addins.Common.Interfaces;

public interface IApiContextFactory
{
    public ProjectApiContext CreateProjectApiContext();
    public AutomatedTaskApiContext CreateAutomatedTaskContext(int taskId);
    public IssueApiContext CreateIssueContext(int issueId);
    HubApiContext CreateHubApiContext();
}
