using System.Windows.Input;
using PriraTix.JalsaBex.Addins.Common.Commands;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using Unity;

namespace PriraTix.JalsaBex.Addins.Common;

/// <summary>
/// Adds a manual location to an issue: the host lets the user pick a point (<see cref="Execute"/>), then <see cref="Save"/> adds a
/// viewpoint of the active view located at that point.
/// </summary>
public abstract class AddManualLocationToIssueOperationBase : IDisposable
{
    protected AddManualLocationToIssueOperationBase(IssueViewModel issueViewModel)
    {
        IssueViewModel = issueViewModel;
    }

    protected IssueViewModel IssueViewModel { get; }

    public abstract void Execute();

    /// <summary>
    /// The command is resolved from the container on every call. The request carries the issue and
    /// the picked point.
    /// </summary>
    protected void Save(Point3D location)
    {
        ICommand command = Services.IocContainer.Instance.Resolve<AddManualLocationToIssueCommonCommand>();
        command.Execute(new AddPinpointLocationRequest(IssueViewModel).IncludePoint(location));
    }

    /// <summary>
    /// Nothing to release at this level. Derived operations override this to undo what Execute set
    /// up.
    /// </summary>
    public virtual void Dispose()
    {
    }
}
