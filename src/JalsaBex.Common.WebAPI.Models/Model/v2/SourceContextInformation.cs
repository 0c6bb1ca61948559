/*
 * Extra source context sent with a viewpoint; the view-comment list is left out of the JSON when
 * null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class SourceContextInformation
    {
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<ViewCommentInput> ViewComments { get; set; }
    }
}
