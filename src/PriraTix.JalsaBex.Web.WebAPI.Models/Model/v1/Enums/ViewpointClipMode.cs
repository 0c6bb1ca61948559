/*
 * Viewpoint clipping: none, a section box, or planes. None is zero.
 */
namespace PriraTix.JalsaBex.Web.WebAPI.Models.Model.v1.Enums
{
    public enum ViewpointClipMode
    {
        None = 0,
        SectionBox = 1,
        ClippingPlanes = 2,
    }
}
