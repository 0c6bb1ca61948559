/*
 * UserSummary plus a language string.
 */
namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class UserSummaryWithLanguage : UserSummary
    {
        public string Language { get; set; }
    }
}
