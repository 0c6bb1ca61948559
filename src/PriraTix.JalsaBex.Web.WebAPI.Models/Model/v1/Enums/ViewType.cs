/*
 * No view, 2D or 3D. None is the zero default.
 */
namespace PriraTix.JalsaBex.Web.WebAPI.Models.Model.v1.Enums
{
    public enum ViewType
    {
        None = 0,
        TwoD = 1,
        ThreeD = 2
    }
}
