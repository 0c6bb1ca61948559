/*
 * Lets the user pick a 3D point in Revit and saves it as the issue's manual location. Execute
 * queues work on the external event handler. That work subscribes to the picker's Point3DPicked
 * event and starts picking in new-viewpoint mode. On the first callback the handler unsubscribes
 * itself and passes any non-null point to the base class Save.
 */
using PriraTix.JalsaBex.Addins.Common;
using PriraTix.JalsaBex.Addins.Common.Utils;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Utils
{
    public class AddManualLocationToIssueOperationHandler : AddManualLocationToIssueOperationBase
    {
        readonly ExternalEventHandler eventHandler;
        readonly IUserPointPickerService userPointPickerService;

        public AddManualLocationToIssueOperationHandler(IssueViewModel issueViewModel,
            ExternalEventHandler eventHandler,
            IUserPointPickerService userPointPickerService
        ) : base(issueViewModel)
        {
            this.eventHandler = eventHandler;
            this.userPointPickerService = userPointPickerService;
        }

        public override void Execute()
        {
            eventHandler.EnqueueOperation((uiApp) =>
            {
                userPointPickerService.Point3DPicked += UserPointPicker_Point3DPicked;
                userPointPickerService.StartPicking(PickingMode.NewViewpoint);
            });
        }

        private void UserPointPicker_Point3DPicked(object sender, PickedPointEventArgs eventArg)
        {
            // Unsubscribing before the null check means each Execute call is handled at most once,
            // even when no point comes back.
            userPointPickerService.Point3DPicked -= UserPointPicker_Point3DPicked;
            if (eventArg.Picked3DPoint is null)
            {
                return;
            }

            Save(eventArg.Picked3DPoint);
        }
    }
}
