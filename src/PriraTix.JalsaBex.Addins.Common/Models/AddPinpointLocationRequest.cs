/*
 * Pairs an issue's view model with a 3D point. The point is set afterwards through IncludePoint,
 * which returns the same request, so creating the request and adding the point can be chained.
 */
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;

namespace PriraTix.JalsaBex.Addins.Common.Models
{
    public class AddPinpointLocationRequest
    {
        public Point3D PinpointLocation { get; private set; }

        public IssueViewModel IssueViewModel { get; }

        public AddPinpointLocationRequest(IssueViewModel issueViewModel)
        {
            IssueViewModel = issueViewModel;
        }

        public AddPinpointLocationRequest IncludePoint(Point3D point)
        {
            PinpointLocation = point;
            return this;
        }
    }
}
