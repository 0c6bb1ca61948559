/*
 * Describes one hub member by record id and user id, with profile fields, role, invitation and
 * activation state, login details and an internal flag, each bound to a camelCase JSON key.
 */
using System;
using System.Collections.Generic;
using PriraTix.JalsaBex.Common.SharedTypes.Hubs;
using PriraTix.JalsaBex.WebAPI.Models.Model.v2;
using Newtonsoft.Json;

namespace PriraTix.JalsaBex.WebAPI.Models.Model.v3.SalesForce
{
    public class HubUserWithRole
    {
        /// <summary>
        /// Id and UserId are separate integers, and this type stores both without relating them.
        /// </summary>
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("userId")]
        public int UserId { get; set; }
        [JsonProperty("firstName")]
        public string FirstName { get; set; }
        [JsonProperty("lastName")]
        public string LastName { get; set; }
        [JsonProperty("email")]
        public string Email { get; set; }
        /// <summary>
        /// The creation, invitation and activation dates are nullable, so they serialize as null
        /// when unset.
        /// </summary>
        [JsonProperty("creationDate")]
        public DateTime? CreationDate { get; set; }
        /// <summary>
        /// Unlike HubUserPermissions, this property has no StringEnumConverter of its own, so
        /// Role's format depends on the serializer settings, and Newtonsoft's default writes the
        /// numeric value.
        /// </summary>
        [JsonProperty("role")]
        public HubRole Role { get; set; }
        [JsonProperty("invitationDate")]
        public DateTime? InvitationDate { get; set; }
        [JsonProperty("isActivated")]
        public bool IsActivated { get; set; }
        [JsonProperty("activationDate")]
        public DateTime? ActivationDate { get; set; }
        [JsonProperty("company")]
        public string Company { get; set; }
        [JsonProperty("country")]
        public string Country { get; set; }
        [JsonProperty("state")]
        public string State { get; set; }
        [JsonProperty("jobTitle")]
        public string JobTitle { get; set; }
        [JsonProperty("globalAuthenticationUsername")]
        public string GlobalAuthenticationUsername { get; set; }
        /// <summary>
        /// Holds the provider names as plain strings.
        /// </summary>
        [JsonProperty("loginProviders")]
        public List<string> LoginProviders { get; set; }
        [JsonProperty("isInternal")]
        public bool IsInternal { get; set; }
    }
}
