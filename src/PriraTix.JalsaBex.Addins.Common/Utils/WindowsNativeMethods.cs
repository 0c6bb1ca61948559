/*
 * Declares user32 functions for installing, chaining and removing Windows hooks, for reading a
 * key's state, and for bringing a window forward or making it active.
 */
using System;
using System.Runtime.InteropServices;

namespace PriraTix.JalsaBex.Addins.Common.Utils;

internal static class WindowsNativeMethods
{
    [DllImport("User32.dll")]
    public static extern IntPtr CallNextHookEx(IntPtr hHook, int nCode, IntPtr wParam, IntPtr lParam);

    [DllImport("User32.dll")]
    public static extern IntPtr UnhookWindowsHookEx(IntPtr hHook);

    [DllImport("User32.dll")]
    public static extern IntPtr SetWindowsHookEx(int idHook, HookDelegate lpfn, IntPtr hmod, int dwThreadId);

    [DllImport("USER32.dll")]
    internal static extern short GetKeyState(WindowsNativeVirtualKeys nVirtKey);

    [DllImport("User32.dll")]
    public static extern int SetForegroundWindow(IntPtr hWnd);

    [DllImport("user32.dll")]
    public static extern IntPtr SetActiveWindow(IntPtr hWnd);

    /// <summary>
    /// The delegate passed to SetWindowsHookEx must stay referenced while the hook is installed, or
    /// the garbage collector may free it.
    /// </summary>
    public delegate IntPtr HookDelegate(int code, IntPtr wParam, IntPtr lParam);
}
