/*
 * Clipping state of a viewpoint: the clip mode by enum name, clipping planes, a section box, and
 * flags for hidden or selected elements.
 */
using JalsaBex.Common.WebAPI.Models.Model.v2.Enums;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class ViewpointViewStateSummary
    {
        [Required]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public ViewpointClipMode ClipMode { get; set; }

        public List<ClippingPlane> ClippingPlanes { get; set; }

        public SectionBox SectionBox { get; set; }

        /// <summary>
        /// These are stored flags; nothing in this class derives them from the element lists of
        /// ViewpointViewStateDetail.
        /// </summary>
        public bool HasHiddenElements { get; set; }

        public bool HasSelectedElements { get; set; }
    }
}
