/*
 * An access and refresh token pair, with an expiration delay in seconds.
 */
namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class UserAccessToken
    {
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public long ExpirationDelayInSeconds { get; set; }
    }
}
