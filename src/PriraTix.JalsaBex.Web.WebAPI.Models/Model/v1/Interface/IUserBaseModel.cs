/*
 * User basics, implemented by UserSummary. Both last-login times are nullable, so a user with no
 * web or add-in login can hold null.
 */
using System;

namespace PriraTix.JalsaBex.Web.WebAPI.Models.Model.v1.Interface
{
    public interface IUserBaseModel
    {
        int Id { get; set; }

        string Email { get; set; }

        string FirstName { get; set; }

        string LastName { get; set; }

        DateTime? LastWebLogin { get; set; }

        DateTime? LastAddinLogin { get; set; }

        bool IsActivated { get; set; }
    }
}
