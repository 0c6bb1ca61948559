/*
 * Carries a user name and password, both marked Required, so data-annotation validation rejects a
 * null or empty value.
 */
using System.ComponentModel.DataAnnotations;

namespace PriraTix.JalsaBex.Web.WebAPI.Models.Model.v1
{

    public class Credential
        {
            [Required]
            public string UserName { get; set; }

            [Required]
            public string Password { get; set; }
        }
}
