/*
 * Viewpoint kinds coded 1 to 3; the default 0 matches none of them.
 */
namespace PriraTix.JalsaBex.Common.SharedTypes.Viewpoints
{
    public enum ViewpointType
    {
        Image = 1,
        Manual = 2,
        Clash = 3
    }
}
