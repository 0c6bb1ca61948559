/*
 * Application-level display and restore switches for a user. All are plain booleans that become
 * false when absent from the JSON.
 */
namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class UserApplicationSettingsSummary
    {
        public bool ShowClashSpheresAsBillboardsInsteadOfSphere { get; set; }

        public bool ShowClashPinpoint { get; set; }

        public bool RestoreClippingPlanes { get; set; }

        public bool RestoreElementsVisibility { get; set; }

        public bool IsolateElements { get; set; }
    }
}
