/*
 * Four independent switches for showing a view in the model: clash pinpoint, element visibility,
 * clipping planes and isolation.
 */
namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
    public interface IViewInModelBehavior
    {        
        bool ShowClashPinpoint { get; set; }
        bool RestoreElementsVisibility { get; set; }        
        bool RestoreClippingPlanes { get; set; }
        bool IsolateElements { get; set; }
    }
}
