/*
 * Interactive point picking: StartPicking begins a session in a given mode, and events report the
 * start, each picked 3D point and the completion.
 */
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using System;

namespace PriraTix.JalsaBex.Addins.Common.Interfaces;

public interface IUserPointPickerService
{
    event EventHandler<PickedPointEventArgs> Point3DPicked;

    event EventHandler StartedPicking;

    event EventHandler PickingDone;

    bool IsInProgress { get; }

    void StartPicking(PickingMode pickingMode);

    void CancelPicking();

    PickingMode PickingMode { get; }
}
