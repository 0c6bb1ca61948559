/*
 * Wraps user32 PostMessage with the key-down and key-up message codes for posting key presses to a
 * window.
 */
using System.Runtime.InteropServices;

namespace PriraTix.JalsaBex.Addins.Common.Utils;

public static class Press
{
    /// <summary>
    /// PostMessage queues the message and returns without waiting for it to be handled.
    /// </summary>
    [DllImport("USER32.DLL")]
    public static extern bool PostMessage(IntPtr hWnd, uint msg, uint wParam, uint lParam);

    public enum KeyboardMsg : uint
    {
        WM_KEYDOWN = 0x100,
        WM_KEYUP = 0x101,
    }
}
