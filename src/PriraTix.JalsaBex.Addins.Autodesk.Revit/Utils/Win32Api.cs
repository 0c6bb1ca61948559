using System.Runtime.InteropServices;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Utils;

public static class Win32Api
{
    private const uint BM_CLICK = 0x00F5;
    private const int IDOK = 1;

    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

    [DllImport("user32.dll")]
    private static extern IntPtr GetDlgItem(IntPtr hDlg, int nIDDlgItem);

    [DllImport("user32.dll")]
    private static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

    /// <summary>
    /// Clicks OK on the dialog window titled <paramref name="windowTitle"/> once it shows (the dialog shows after its event is handled).
    /// </summary>
    public static async Task ClickOk(string windowTitle)
    {
        // Polls every 250 ms for up to 20 tries, about 5 seconds. If the dialog never shows, the
        // method returns without clicking and without error.
        for (var attempt = 0; attempt < 20; attempt++)
        {
            await Task.Delay(250);
            // Any window class matches, so only the exact title decides which window is clicked.
            var dialog = FindWindow(null, windowTitle);
            if (dialog == IntPtr.Zero)
            {
                continue;
            }

            SendMessage(GetDlgItem(dialog, IDOK), BM_CLICK, IntPtr.Zero, IntPtr.Zero);
            return;
        }
    }
}
