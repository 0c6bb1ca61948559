using PriraTix.JalsaBex.Addins.Common.Commands;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using Unity;

namespace PriraTix.JalsaBex.Addins.Common.Utils;

/// <summary>
/// Adds to an issue a viewpoint located at a point the host lets the user pick: the host starts the picking in
/// <see cref="Execute"/> and calls <see cref="Save"/> with the point.
/// </summary>
public abstract class AddManualLocationToIssueOperationBase : IDisposable
{
    private readonly IssueViewModel issueViewModel;

    protected AddManualLocationToIssueOperationBase(IssueViewModel issueViewModel)
    {
        this.issueViewModel = issueViewModel;
    }

    public abstract void Execute();

    protected void Save(Point3D point)
    {
        var request = new AddPinpointLocationRequest(issueViewModel).IncludePoint(point);
        ((System.Windows.Input.ICommand)IocContainer.Instance.Resolve<AddManualLocationToIssueCommonCommand>()).Execute(request);
    }

    public virtual void Dispose()
    {
    }
}
