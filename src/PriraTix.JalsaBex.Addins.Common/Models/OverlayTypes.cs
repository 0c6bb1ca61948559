/*
 * Two overlay kinds; the Pinpoint names are aliases with equal values.
 */
namespace PriraTix.JalsaBex.Addins.Common.Models;

public enum OverlayTypes
{
    Viewpoint = 0,
    Clash = 1,
    ViewpointPinpoint = Viewpoint,
    ClashPinpoint = Clash
}
