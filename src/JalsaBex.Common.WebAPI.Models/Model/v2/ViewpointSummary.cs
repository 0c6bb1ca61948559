/*
 * Viewpoint data returned to clients. It holds the issue link, view type, image, cameras,
 * pinpoint, source, names, comments, viewer URL and view-state summary; ViewpointDetail extends
 * it.
 */
using System.Collections.Generic;
using JalsaBex.Common.WebAPI.Models.Model.v2.Common;
using PriraTix.JalsaBex.Common.SharedTypes;
using JalsaBex.Common.WebAPI.Models.Model.v2.Enums;
using Newtonsoft.Json;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class ViewpointSummary
    {
        public int Id { get; set; }

        public int IssueId { get; set; }

        /// <summary>
        /// Enums in this class are written by member name.
        /// </summary>
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public ViewType ViewType { get; set; }

        public AttachmentWithThumbnail Image { get; set; }

        /// <summary>
        /// Each camera is left out of the JSON when null, so a client finds only the camera objects
        /// that are set.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public PerspectiveCamera PerspectiveCamera { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public OrthogonalCamera OrthogonalCamera { get; set; }

        public ViewpointPinpoint Pinpoint { get; set; }

        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public SourceType Source { get; set; }

        public string ViewName { get; set; }

        public string ModelName { get; set; }

        public List<CommentSummary> Comments { get; set; }

        public string ViewUniqueId { get; set; }

        /// <summary>
        /// Also dropped when null, unlike ViewName and ModelName, which serialize as null.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ViewerUrl { get; set; }

        public bool WasCreatedFromSheetInstance { get; set; }

        public ViewpointViewStateSummary ViewStateSummary { get; set; }
    }
}
