/*
 * Element identifier schemes. No member is zero, so an unset value matches none.
 */
namespace PriraTix.JalsaBex.Web.WebAPI.Models.Model.v1.Enums
{
    public enum ElementIdentifierType
    {
        Revit = 1,
        Navisworks = 2,
    }
}
