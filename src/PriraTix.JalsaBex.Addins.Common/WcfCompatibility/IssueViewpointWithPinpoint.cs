/*
 * Pairs an issue viewpoint with a viewpoint pinpoint in one settable object, with no link enforced
 * between them.
 */
namespace PriraTix.JalsaBex.Addins.Common.WcfCompatibility;

using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using global::JalsaBex.Common.WebAPI.Models.Model.v2;

public class IssueViewpointWithPinpoint
{
    public IssueViewpoint Viewpoint { get; set; }
    public ViewpointPinpoint Pinpoint { get; set; }
}
