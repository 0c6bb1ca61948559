namespace PriraTix.JalsaBex.Addins.Common.Utils;

/// <summary>
/// Listens to the keys pressed on the calling thread (a Windows keyboard hook) while the host keeps the focus.
/// </summary>
public sealed class WindowsNativeKeyboardInput : IDisposable
{
    /// <summary>
    /// Windows' thread-specific keyboard hook type.
    /// </summary>
    private const int WH_KEYBOARD = 2;

    /// <summary>
    /// Kept in a field so the delegate is not collected while Windows still calls it.
    /// </summary>
    private readonly WindowsNativeMethods.HookDelegate hookProcedure;
    private IntPtr hook;

    public WindowsNativeKeyboardInput(IntPtr moduleHandle)
    {
        hookProcedure = OnKeyboardHook;
#pragma warning disable CS0618 // The hook wants the native thread id.
        hook = WindowsNativeMethods.SetWindowsHookEx(WH_KEYBOARD, hookProcedure, moduleHandle, AppDomain.GetCurrentThreadId());
#pragma warning restore CS0618
    }

    public event EventHandler WindowsNativeKeyboardKeyPressed;

    /// <summary>Whether the key is down now.</summary>
    public static bool KeyPressed(WindowsNativeVirtualKeys key) => (WindowsNativeMethods.GetKeyState(key) & 0x8000) != 0;

    public void Dispose()
    {
        if (hook != IntPtr.Zero)
        {
            WindowsNativeMethods.UnhookWindowsHookEx(hook);
            hook = IntPtr.Zero;
        }
    }

    private IntPtr OnKeyboardHook(int code, IntPtr wParam, IntPtr lParam)
    {
        // Negative codes must go to the next hook without being processed.
        if (code >= 0)
        {
            // Raised for key down and key up alike, without saying which key.
            WindowsNativeKeyboardKeyPressed?.Invoke(this, EventArgs.Empty);
        }

        // The key is always passed on, so other hooks and the window still receive it.
        return WindowsNativeMethods.CallNextHookEx(hook, code, wParam, lParam);
    }
}
