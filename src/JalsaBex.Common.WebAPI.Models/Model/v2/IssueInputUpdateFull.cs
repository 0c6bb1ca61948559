using System.Collections.Generic;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    /// <summary>
    /// Issue update sent with the new images of its annotated viewpoints.
    /// </summary>
    public class IssueInputUpdateFull
    {
        public IssueSummaryUpdateInput IssueProperties { get; set; }

        /// <summary>
        /// Sent in the same call as the property update.
        /// </summary>
        public List<ViewpointIssueUpdateInput> ViewpointsToUpdate { get; set; }
    }
}
