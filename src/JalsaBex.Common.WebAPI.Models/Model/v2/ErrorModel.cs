namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    /// <summary>
    /// Error body of a refused Web API call.
    /// </summary>
    public class ErrorModel
    {
        /// <summary>
        /// Tells the UI which error state to render.
        /// </summary>
        public ErrorStatus Code { get; set; }

        public string Message { get; set; }
    }

    /// <summary>
    /// Error body that also carries a website login URL.
    /// </summary>
    public class UserProfileNotCreatedErrorModel : ErrorModel
    {
        public string WebsiteLoginUrl { get; set; }
    }
}
