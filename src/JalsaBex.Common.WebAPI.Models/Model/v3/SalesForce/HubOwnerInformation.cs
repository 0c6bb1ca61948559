/*
 * Profile of a hub's owner: name and email, company, country and state, job title, language,
 * industry, global authentication user name and numeric user id. JsonProperty gives each property
 * an explicit camelCase JSON name, so renaming a C# property leaves the JSON key unchanged.
 */
using Newtonsoft.Json;

namespace JalsaBex.Common.WebAPI.Models.Model.v3.SalesForce {
    public class HubOwnerInformation {

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("firstName")]
        public string FirstName { get; set; }

        [JsonProperty("lastName")]
        public string LastName { get; set; }

        [JsonProperty("company")]
        public string Company { get; set; }

        [JsonProperty("country")]
        public string Country { get; set; }

        [JsonProperty("state")]
        public string State { get; set; }

        [JsonProperty("jobTitle")]
        public string JobTitle { get; set; }

        [JsonProperty("language")]
        public string Language { get; set; }

        [JsonProperty("industry")]
        public string Industry { get; set; }

        [JsonProperty("globalAuthenticationUsername")]
        public string GlobalAuthenticationUsername { get; set; }

        /// <summary>
        /// A non-nullable int, so it stays 0 when the key is absent from incoming JSON.
        /// </summary>
        [JsonProperty("userId")]
        public int UserId { get; set; }
    }
}
