/*
 * Collects clash results from a clash test or result group, optionally keeping only chosen
 * statuses, and translates .NET clash statuses into their COM equivalents. GetClashResultsForTest
 * walks nested groups depth-first and returns a flat list in which each kept group comes before
 * its own results. GetTopLevelClashResultsForTest returns only the direct children. Both apply the
 * status filter to groups as well as to single results, so a group whose own status is not
 * selected is dropped along with everything under it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Clash;
using Autodesk.Navisworks.Api.Interop.ComApi;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Clash
{
    public static class ClashHelper
    {
        public static List<IClashResult> GetClashResultsForTest(GroupItem container, HashSet<ClashResultStatus> statusFilter = null)
        {
            var clashResults = new List<IClashResult>();
            var clashResultsInsideContainer = container.Children.OfType<IClashResult>();

            if (statusFilter != null)
            {
                // The filter is deferred and evaluated during the loop below; a null set keeps
                // every child.
                clashResultsInsideContainer = clashResultsInsideContainer.Where(cr => statusFilter.Contains(cr.Status));
            }

            foreach (var clashResultInsideContainer in clashResultsInsideContainer)
            {
                var clashResult = clashResultInsideContainer as ClashResult;
                var clashGroup = clashResultInsideContainer as ClashResultGroup;

                if (clashResult != null)
                {
                    clashResults.Add(clashResult);
                }
                else if (clashGroup != null)
                {
                    var subGroupResults = GetClashResultsForTest(clashGroup, statusFilter);

                    // A group is listed only if something under it survived. Example: a Resolved
                    // group holds one New and one Resolved result; filtered on {Resolved} it
                    // yields [group, resolvedResult], and filtered on {Active} it yields nothing.
                    if (subGroupResults.Any())
                    {
                        clashResults.Add(clashGroup);
                        clashResults.AddRange(subGroupResults);
                    }
                }
            }

            return clashResults;
        }

        public static List<IClashResult> GetTopLevelClashResultsForTest(GroupItem container, HashSet<ClashResultStatus> statusFilter = null)
        {
            var clashResults = new List<IClashResult>();
            var topLevelClashResults = container.Children.OfType<IClashResult>();

            if (statusFilter != null)
            {
                topLevelClashResults = topLevelClashResults.Where(cr => statusFilter.Contains(cr.Status));
            }

            foreach (var clashResultInsideContainer in topLevelClashResults)
            {
                // Groups are added as they are, without their children being expanded.
                clashResults.Add(clashResultInsideContainer);
            }

            return clashResults;
        }

        public static HashSet<nwETestResultStatus> GetComSelectedStatus(HashSet<ClashResultStatus> resultStatuses)
        {
            var computedStatusFilter = new HashSet<nwETestResultStatus>();

            foreach (var status in resultStatuses)
            {
                switch (status)
                {
                    case ClashResultStatus.New:
                        computedStatusFilter.Add(nwETestResultStatus.eTestResultStatus_NEW);
                        break;
                    case ClashResultStatus.Active:
                        computedStatusFilter.Add(nwETestResultStatus.eTestResultStatus_ACTIVE);
                        break;
                    case ClashResultStatus.Reviewed:
                        computedStatusFilter.Add(nwETestResultStatus.eTestResultStatus_REVIEWED);
                        break;
                    case ClashResultStatus.Approved:
                        computedStatusFilter.Add(nwETestResultStatus.eTestResultStatus_APPROVED);
                        break;
                    case ClashResultStatus.Resolved:
                        computedStatusFilter.Add(nwETestResultStatus.eTestResultStatus_RESOLVED);
                        break;
                    default:
                        // Any status outside these five cases aborts the whole conversion rather
                        // than being skipped.
                        throw new ArgumentOutOfRangeException(nameof(resultStatuses), status, @"Unexpected clash result status.");
                }
            }

            return computedStatusFilter;
        }
    }
}
