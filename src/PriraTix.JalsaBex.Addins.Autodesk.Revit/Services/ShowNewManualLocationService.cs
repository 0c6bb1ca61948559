/*
 * Shows a new manual clash sphere in Revit by queuing the work on the ExternalEventHandler instead
 * of running it at once. The handler supplies the UIApplication when the queued operation runs.
 */
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Services;

public class ShowNewManualLocationService : ShowNewManualLocationBase
{
    private readonly ExternalEventHandler externalEventHandler;

    public ShowNewManualLocationService(ExternalEventHandler externalEventHandler)
    {
        this.externalEventHandler = externalEventHandler;
    }

    protected override void Execute(ManualLocation manualLocation)
    {
        // The delegate captures manualLocation, so the sphere appears when the handler runs the
        // operation, not when Execute returns.
        this.externalEventHandler.EnqueueOperation(delegate (global::Autodesk.Revit.UI.UIApplication uiApp)
        {
            ShowNewSphere(uiApp, manualLocation);
        });
    }

    private static void ShowNewSphere(global::Autodesk.Revit.UI.UIApplication uiApp, ManualLocation manuelLocation)
    {
        ClashSphereVisibilityHelper.ShowNewManualClashSphere(uiApp, manuelLocation);
    }
}
