using System.Collections.Generic;

namespace JalsaBex.Common.WebAPI.Models.Model.v2.Clash
{
    /// <summary>
    /// Model used to create an Issue with a Clash and a SnapshotSummary
    /// </summary>
    public class IssueWithClashesAndViewpoints
    {
        /// <summary>
        /// Item to create/update for the issue and clash
        /// </summary>
        public IssueWithClashCreationInput IssueWithClash { get; set; }

        /// <summary>
        /// Viewpoints to create
        /// </summary>
        public IList<SnapshotSummary> ViewpointsSnapshots { get; set; }
    }
}
