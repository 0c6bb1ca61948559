using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common;
using OperationCanceledException = Autodesk.Revit.Exceptions.OperationCanceledException;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Utils;

/// <summary>
/// Lets the user pick a point in the active view through the Revit selection. The picked point is reported in shared coordinates
/// (meters); a cancelled pick is reported as no point.
/// </summary>
public class UserPointPicker : IUserPointPickerService
{
    private readonly UIApplication uiApplication;
    private bool cancelRequested;

    public UserPointPicker(UIApplication uiApplication)
    {
        this.uiApplication = uiApplication;
    }

    public event EventHandler<PickedPointEventArgs> Point3DPicked;

    public event EventHandler StartedPicking;

    public event EventHandler PickingDone;

    public bool IsInProgress { get; private set; }

    public PickingMode PickingMode { get; private set; }

    /// <summary>
    /// Runs in the Revit API context: waits for the user's click, then raises <see cref="Point3DPicked"/>.
    /// </summary>
    public void StartPicking(PickingMode pickingMode)
    {
        PickingMode = pickingMode;
        // Reset for each pick, so a cancel requested during an earlier pick does not discard this
        // one.
        cancelRequested = false;
        IsInProgress = true;
        StartedPicking?.Invoke(this, EventArgs.Empty);

        Data.ExternalServiceObjects.Point3D pickedPoint = null;
        try
        {
            var document = uiApplication.ActiveUIDocument.Document;
            // Blocks until the user clicks or presses Escape. Escape throws
            // OperationCanceledException, which is caught below.
            var point = uiApplication.ActiveUIDocument.Selection.PickPoint(ObjectSnapTypes.None, Common.Properties.Resources.CreateManualClash);
            // A cancel request cannot interrupt PickPoint, so a point clicked after one is
            // dropped.
            if (!cancelRequested)
            {
                pickedPoint = RevitUtils.ConvertBaseCoordinate(document, point, false).ToExternalPoint3D();
            }
        }
        catch (OperationCanceledException)
        {
        }
        finally
        {
            // Runs before Point3DPicked is raised. If PickPoint throws anything other than a
            // cancel, Point3DPicked is never raised.
            IsInProgress = false;
            PickingDone?.Invoke(this, EventArgs.Empty);
        }

        // The point is null when the pick was cancelled, and handlers must check for that.
        Point3DPicked?.Invoke(this, new PickedPointEventArgs(pickedPoint));
    }

    public void CancelPicking()
    {
        if (IsInProgress)
        {
            cancelRequested = true;
        }
    }
}
