/*
 * Per-add-in user preferences, where AddinType picks the add-in the values belong to. They include
 * view-in-model options, clash display flags, issue filtering and sectioning toggles, and
 * clash-to-issue grouping options.
 */
using System.ComponentModel.DataAnnotations;
using JalsaBex.Common.WebAPI.Models.Model.v2.Enums;
using Newtonsoft.Json;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class UserAddinSettings
    {
        [Required]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public SettingsAddinType AddinType { get; set; }

        [Required]
        public UserViewInModelSettings ViewInModelSettings { get; set; }

        [Required]
        public bool ShowClashSpheresAsBillboardsInsteadOfSpheres { get; set; }

        [Required]
        public bool ArePinpointsVisibleByDefault { get; set; }

        public bool FilterIssueListOnSectioning { get; set; }

        public bool KeepSectioningWhenFilteringIssues { get; set; }

        /// <summary>
        /// Nullable, so null stays distinct from an explicit false.
        /// </summary>
        public bool? ExcludeSpheresFromModelOnSave { get; set; }

        public bool? IncludeViewpointViewState { get; set; }

        public bool IncludeClashesToIssuesViewState { get; set; }

        /// <summary>
        /// This enum is sent by its member name.
        /// </summary>
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public ClashOversizeGroupsPublishOption ClashOversizeGroupsPublishOption { get; set; }

        /// <summary>
        /// A plain int threshold; this class declares no range check on it.
        /// </summary>
        public int ClashesToIssuesGroupThreshold { get; set; }
    }
}
