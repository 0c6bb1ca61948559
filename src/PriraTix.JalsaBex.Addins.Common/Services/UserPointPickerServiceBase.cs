using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;

namespace PriraTix.JalsaBex.Addins.Common.Services;

/// <summary>
/// Lets the user pick one point in the model: the host starts and cancels its own picking, and calls
/// <see cref="Finish"/> with the point (null when none was picked).
/// </summary>
public abstract class UserPointPickerServiceBase : IUserPointPickerService
{
    public event EventHandler<PickedPointEventArgs> Point3DPicked;

    public event EventHandler StartedPicking;

    public event EventHandler PickingDone;

    public bool IsInProgress { get; private set; }

    public PickingMode PickingMode { get; private set; }

    public void StartPicking(PickingMode pickingMode)
    {
        // A pick that is still running is cancelled first, so its listeners get a null point and
        // PickingDone before the new one starts.
        if (IsInProgress)
        {
            CancelPicking();
        }

        PickingMode = pickingMode;
        IsInProgress = true;
        StartedPicking?.Invoke(this, EventArgs.Empty);
        OnStartPicking();
    }

    public void CancelPicking()
    {
        if (!IsInProgress)
        {
            return;
        }

        OnCancelPicking();
        Finish(null);
    }

    protected abstract void OnStartPicking();

    protected abstract void OnCancelPicking();

    protected void Finish(Point3D point)
    {
        // This is cleared before the events are raised, so a handler can start another pick.
        IsInProgress = false;
        Point3DPicked?.Invoke(this, new PickedPointEventArgs(point));
        PickingDone?.Invoke(this, EventArgs.Empty);
    }
}
