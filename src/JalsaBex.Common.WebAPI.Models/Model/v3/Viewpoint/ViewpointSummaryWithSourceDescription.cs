/*
 * Viewpoint summary extended with a text description of its source.
 */
using JalsaBex.Common.WebAPI.Models.Model.v2;

namespace JalsaBex.Common.WebAPI.Models.Model.v3.Viewpoint {
    public class ViewpointSummaryWithSourceDescription : ViewpointSummary {
        public string SourceDescription { get; set; }
    }
}
