/*
 * View-in-model options held by UserAddinSettings. They cover clash pinpoint visibility, element
 * visibility, camera location, section box location and view type.
 */
using System.ComponentModel.DataAnnotations;
using JalsaBex.Common.WebAPI.Models.Model.v2.Enums;
using Newtonsoft.Json;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class UserViewInModelSettings
    {
        [Required]
        public bool ShowClashPinpoint { get; set; }

        /// <summary>
        /// All four enums go through StringEnumConverter, so the JSON carries member names, and an
        /// unknown name fails deserialization.
        /// </summary>
        [Required]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public ViewInModelElementsVisibilityType ElementsVisibility { get; set; }

        [Required]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public ViewInModelCameraLocationType CameraLocation { get; set; }

        [Required]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public ViewInModelSectionBoxLocationType SectionBoxLocation { get; set; }

        [Required]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public ViewInModelViewType ViewType { get; set; }
    }
}
