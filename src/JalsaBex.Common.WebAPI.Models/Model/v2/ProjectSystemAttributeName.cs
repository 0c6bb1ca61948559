/*
 * Localized display names for one project system attribute type.
 */
using PriraTix.JalsaBex.Common.SharedTypes.Projects;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class ProjectSystemAttributeName
    {
        /// <summary>
        /// Written as the enum name. Required.Always makes deserialization fail when the property
        /// is missing or null.
        /// </summary>
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        [JsonProperty(Required = Required.Always)]
        public ProjectSystemAttributeType Type { get; set; }

        /// <summary>
        /// Omitted from the output when null.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<ProjectSystemAttributeNameTranslation> Translations { get; set; }
    }
}
