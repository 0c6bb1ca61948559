using PriraTix.JalsaBex.Common.SharedTypes.Hubs;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using Newtonsoft.Json;

// ReSharper disable once CheckNamespace
namespace JalsaBex.Common.WebAPI.Models.Model.v3 {
    /// <summary>
    /// Detailed info about a specfic user containing also their add-in settings.
    /// Use currently for WebApp add-in.
    /// </summary>
    public class UserDetailWithAddinSettings : UserDetail {
        /// <summary>
        /// The user's add-in settings with defaults, sent alongside the user detail for the WebApp
        /// add-in.
        /// </summary>
        public UserAddinSettingsWithDefaults AddinSettings { get; set; }
    }
}
