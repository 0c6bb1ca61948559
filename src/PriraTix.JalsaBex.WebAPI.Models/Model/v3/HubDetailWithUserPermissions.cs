/*
 * Adds the calling user's hub role to the hub detail.
 */
namespace PriraTix.JalsaBex.WebAPI.Models.Model.v3
{
    public class HubDetailWithUserPermissions : HubDetail
    {
        public HubUserPermissions RequestingUserPermissions { get; set; }
    }
}
