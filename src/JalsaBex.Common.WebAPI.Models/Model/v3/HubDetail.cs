using System;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using Newtonsoft.Json;

// ReSharper disable once CheckNamespace
namespace JalsaBex.Common.WebAPI.Models.Model.v3 {
    /// <summary>
    /// A hub as returned by the v3 API.
    /// </summary>
    public class HubDetail {
        public string Id { get; set; }
        public string Name { get; set; }
        public UserSummary Author { get; set; }
        /// <summary>
        /// The type is fully qualified to pick the v2 Common attachment type.
        /// </summary>
        public Model.v2.Common.AttachmentWithThumbnail Image { get; set; }
        public DateTime? CreationDate { get; set; }
        public RegionSummary RegionSummary { get; set; }

        /// <summary>
        /// This flag is read together with RestrictedTenantId and RestrictedTenantDomain, which
        /// name the tenant the hub is restricted to.
        /// </summary>
        public bool IsUserEntraIdSsoRestricted { get; set; }

        public string RestrictedTenantId { get; set; }

        public string RestrictedTenantDomain { get; set; }
    }

    public class HubDetailsWithGuid : HubDetail
    {
        /// <summary>
        /// GUID of the hub.
        /// Added for compatibility with REST Client.
        /// Note: this should be a UPPER CASE without '-'.
        /// </summary>
        /// <example>C9E891AB29564A599DD743FB039DBFAE</example>
        public string HubGuid { get; set; }
    }
}
