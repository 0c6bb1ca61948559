/*
 * Describes a data center by id, API host and location names.
 */
namespace PriraTix.JalsaBex.WebAPI.Models.Model.v3
{
    public class DataCenter
    {
        public int Id { get; set; }
        public string ApiHost { get; set; }
        public string Location { get; set; }
        public string LocalizedLocation { get; set; }
        /// <summary>
        /// Builds the URL by putting the https scheme before ApiHost, so a null host yields only
        /// the scheme prefix.
        /// </summary>
        public string ApiUrl => "https://" + ApiHost;
    }
}
