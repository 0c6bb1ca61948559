/*
 * URLs for a viewpoint's hidden element list and selected element list.
 */
namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class ViewpointElementsUrls
    {
        public string HiddenElementsUrl { get; set; }

        public string SelectedElementsUrl { get; set; }
    }
}
