/*
 * Access and refresh tokens, with the lifetime given in seconds rather than as an absolute time.
 */
namespace PriraTix.JalsaBex.Web.WebAPI.Models.Model.v1
{

    public class UserAccessToken
    {
        public string AccessToken { get; set; }

        public string RefreshToken { get; set; }
            
        public long ExpirationDelayInSeconds { get; set; }
    }
}
