/*
 * Pairs a user summary with the role that user holds in a hub.
 */
using PriraTix.JalsaBex.Common.SharedTypes.Hubs;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class HubUser
    {
        public UserSummary User { get; set; }

        public HubRole HubRole { get; set; }
    }
}
