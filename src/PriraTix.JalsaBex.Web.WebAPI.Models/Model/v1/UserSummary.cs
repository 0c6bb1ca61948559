/*
 * Plain IUserBaseModel implementation with no validation attributes. ProjectSummary uses it for a
 * project's author, and its last-login times may be null.
 */
using PriraTix.JalsaBex.Web.WebAPI.Models.Model.v1.Interface;
using System;

namespace PriraTix.JalsaBex.Web.WebAPI.Models.Model.v1
{
    public class UserSummary : IUserBaseModel
    {
        public int Id { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public DateTime? LastWebLogin { get; set; }
        public DateTime? LastAddinLogin { get; set; }
        public bool IsActivated { get; set; }
    }
}
