/*
 * Whether a view is two- or three-dimensional, or None (0).
 */
namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
    public enum ViewType
    {
        None = 0,
        TwoD = 1,
        ThreeD = 2
    }
}
