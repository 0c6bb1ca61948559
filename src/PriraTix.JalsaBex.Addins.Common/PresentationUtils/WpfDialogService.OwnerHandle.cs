using System.Windows;
using System.Windows.Interop;

namespace PriraTix.JalsaBex.Addins.Common.PresentationUtils;

public partial class WpfDialogService
{
    /// <summary>
    /// The handle of the owner window, or the add-in's main window when the owner has no window yet.
    /// </summary>
    private IntPtr GetValidWindowHandleOrDefault(Window ownerWindow)
    {
        // A null owner gives zero, as does a window not yet shown; both fall back to the main
        // window handle.
        var handle = ownerWindow is null ? IntPtr.Zero : new WindowInteropHelper(ownerWindow).Handle;
        return handle != IntPtr.Zero ? handle : windowManager.MainWindowHandle;
    }
}
