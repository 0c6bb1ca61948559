/*
 * Lists viewpoint clip modes; None is zero, so it is the default value.
 */
namespace PriraTix.JalsaBex.WebAPI.Models.Model.v2.Enums
{
    public enum ViewpointClipMode
    {
        None = 0,
        SectionBox,
        ClippingPlanes
    }
}
