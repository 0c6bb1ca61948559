/*
 * Names a region's location and its regional API URL.
 */
namespace PriraTix.JalsaBex.WebAPI.Models.Model.v3
{
    public class RegionSummary
    {
        public string Location { get; set; }
        public string ApiRegionalUrl { get; set; }
    }
}
