/*
 * Lets the user set an issue's location by clicking a point in the 3D view. Execute starts the
 * shared point picker and waits for a single Point3DPicked event. The handler then unsubscribes
 * itself and passes any non-null point to the base class's Save. A null point ends the operation
 * without saving anything.
 */
using Autodesk.Navisworks.Api;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.Utils;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Addins.Common;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Addins.Common.Views;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Utils
{
    public class AddManualLocationToIssueOperationHandler : AddManualLocationToIssueOperationBase
    {
        private readonly IUserPointPickerService userPointPicker;

        public AddManualLocationToIssueOperationHandler(IssueViewModel issueViewModel,
            IUserPointPickerService userPointPickerService) : base(issueViewModel)
        {
            userPointPicker = userPointPickerService;
        }

        public override void Execute()
        {
            StartPicking();
        }

        private void StartPicking()
        {
            // Removing the handler before adding it keeps at most one subscription, so calling
            // Execute twice does not make a single pick save twice.
            userPointPicker.Point3DPicked -= UserPointPicker_Point3DPicked;
            userPointPicker.Point3DPicked += UserPointPicker_Point3DPicked;
            userPointPicker.StartPicking(PickingMode.Point);
        }

        private void UserPointPicker_Point3DPicked(object sender, PickedPointEventArgs eventArgs)
        {
            // Detaching first makes the handler one-shot, even when the pick is empty, so later
            // picks through the shared picker service no longer reach this operation.
            userPointPicker.Point3DPicked -= UserPointPicker_Point3DPicked;
            
            if (eventArgs.Picked3DPoint is null)
            {
                return;
            }

            Save(eventArgs.Picked3DPoint);
        }
    }
}
