/*
 * Camera projection kinds, with Undefined as the zero value an unset field takes.
 */
namespace PriraTix.JalsaBex.Web.WebAPI.Models.Model.v1.Enums
{
    public enum CameraViewType
    {
        Undefined = 0,
        Orthogonal = 1,
        Perspective = 2,
    }
}
