/*
 * One language-and-name pair; Newtonsoft rejects JSON in which either value is missing or null.
 */
using Newtonsoft.Json;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class ProjectSystemAttributeNameTranslation
    {
        [JsonProperty(Required = Required.Always)]
        public string Language { get; set; }

        [JsonProperty(Required = Required.Always)]
        public string Name { get; set; }
    }
}
