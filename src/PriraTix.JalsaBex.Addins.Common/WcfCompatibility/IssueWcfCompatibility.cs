/*
 * Issue subtype that adds a list of viewpoints, each paired with a pinpoint.
 */
using System.Collections.Generic;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;

namespace PriraTix.JalsaBex.Addins.Common.WcfCompatibility
{
    public class IssueWcfCompatibility : Issue
    {
        public List<IssueViewpointWithPinpoint> Viewpoints { get; set; }
    }
}
