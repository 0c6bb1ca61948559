/*
 * Viewpoint clipping: none, a section box, or clipping planes.
 */
namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
    public enum ViewpointClipMode
    {
        None = 0,
        SectionBox = 1,
        ClippingPlanes = 2
    }
}
