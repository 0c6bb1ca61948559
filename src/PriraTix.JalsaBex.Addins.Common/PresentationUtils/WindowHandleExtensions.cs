/*
 * Gets a WPF window's Win32 handle, which is zero before the handle exists.
 */
using System.Windows;
using System.Windows.Interop;

namespace PriraTix.JalsaBex.Addins.Common.PresentationUtils;

public static class WindowHandleExtensions
{
    public static IntPtr GetHandle(this Window window) => new WindowInteropHelper(window).Handle;
}
