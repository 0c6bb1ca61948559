/*
 * Client kinds. RefreshTokenRequest checks its Client string against this enum.
 */
namespace PriraTix.JalsaBex.Web.WebAPI.Models.Model.v1.Enums
{
    public enum IdentityServerClient
    {
        Unknown = 0,
        BT_Addin = 1,
        BT_Web = 2,
    }
}
