/*
 * Request naming the user, the client kind and a refresh token.
 */
using System.ComponentModel.DataAnnotations;
using PriraTix.JalsaBex.Web.WebAPI.Models.Model.v1.Enums;

namespace PriraTix.JalsaBex.Web.WebAPI.Models.Model.v1
{

    public class RefreshTokenRequest
    {
        /// <summary>
        /// Range rejects zero and negative values, so an omitted UserId of 0 fails with this
        /// message.
        /// </summary>
        [Required]
        [Range(1, int.MaxValue, ErrorMessage = "UserId is mandatory")]
        public int UserId { get; set; }

        [Required]
        [EnumDataType(typeof(IdentityServerClient), ErrorMessage = "Client type value doesn't exist within enum")]
        public string Client { get; set; }

        [Required]
        public string RefreshToken { get; set; }
    }
}
