/*
 * A full viewpoint: the summary plus the complete view state with its element lists.
 */
using Newtonsoft.Json;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class ViewpointDetail : ViewpointSummary
    {
        /// <summary>
        /// Redeclares the base ViewStateSummary so that, on a detail, it is omitted from the JSON
        /// when null.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public ViewpointViewStateSummary ViewStateSummary { get; set; }

        public ViewpointViewStateDetail ViewState { get; set; }
    }
}
