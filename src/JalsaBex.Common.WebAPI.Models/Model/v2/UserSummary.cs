/*
 * Basic user data: id, user name, email, first and last name, and avatar URL. UserDetail and
 * UserSummaryWithLanguage derive from it.
 */
namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class UserSummary
    {
        public int Id { get; set; }

        public string UserName { get; set; }

        public string Email { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string AvatarUrl { get; set; }
    }
}
