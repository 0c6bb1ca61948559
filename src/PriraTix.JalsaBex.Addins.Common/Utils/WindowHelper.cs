using System.Windows;
using System.Windows.Interop;

namespace PriraTix.JalsaBex.Addins.Common.Utils;

/// <summary>
/// WindowInteropHelper lets a native handle own a WPF window.
/// </summary>
public static class WindowHelper
{
    /// <summary>Makes a host window (by its handle) the owner of a WPF window; IntPtr.Zero removes the owner.</summary>
    public static void SetOwnerWindow(Window window, IntPtr ownerHandle) => new WindowInteropHelper(window).Owner = ownerHandle;
}
