/*
 * Issue attributes usable for coloring. Numbering starts at Priority = 1, so a default zero
 * matches no member.
 */
namespace PriraTix.JalsaBex.Web.WebAPI.Models.Model.v1.Enums
{
    public enum ColorAttributePropertyType
    {
        Priority = 1,
        Zone = 2,
        Phase = 3,
        Status = 4,
        Type = 5
    }
}
