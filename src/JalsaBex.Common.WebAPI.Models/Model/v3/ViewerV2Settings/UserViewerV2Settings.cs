/*
 * User viewer settings holding one issue-settings object. Its visibility enum is read and written
 * by name through StringEnumConverter, and IsValid checks it against a fixed set of accepted
 * values.
 */
using System.ComponentModel.DataAnnotations;
using PriraTix.JalsaBex.Common.SharedTypes.Viewer;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

// ReSharper disable once CheckNamespace
namespace JalsaBex.Common.WebAPI.Models.Model.v3.ViewerV2Settings {
    public class UserViewerV2Settings {
        public UserViewerV2SettingsIssue SettingsIssue { get; set; }

        /// <summary>
        /// SettingsIssue must be set before this call, since it is read without a null check.
        /// Returns true only for StorageDefault, Hide3DElementsWhenNoIssue, ShowAll3DElements or
        /// HighlightAll. Any other value, such as a number with no named member, returns false.
        /// </summary>
        public bool IsValid() {
            if (SettingsIssue.ThreeDElementVisibility == Viewer3DElementVisibilityType.StorageDefault 
                || SettingsIssue.ThreeDElementVisibility == Viewer3DElementVisibilityType.Hide3DElementsWhenNoIssue
                || SettingsIssue.ThreeDElementVisibility == Viewer3DElementVisibilityType.ShowAll3DElements
                || SettingsIssue.ThreeDElementVisibility == Viewer3DElementVisibilityType.HighlightAll) {
                return true;
            }
            return false;
        }
    }

    public class UserViewerV2SettingsIssue {
        [Required][JsonConverter(typeof(StringEnumConverter))]
        public Viewer3DElementVisibilityType ThreeDElementVisibility { get; set; }

        [Required] public bool ForceClippingBox { get; set; }
    }
}
