using System.Windows;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Addins.Common.Utils;

namespace PriraTix.JalsaBex.Addins.Common.Views;

public partial class ProgressWindow
{
    /// <summary>
    /// Centres the window over its owner window, or on the screen when it has none.
    /// </summary>
    private void CenterWindowToParentOrScreen()
    {
        WindowHelper.SetOwnerWindow(this, ownerWindow);

        // A zero handle means there is no owner window, so the window is centred on the screen
        // instead.
        if (ownerWindow == IntPtr.Zero)
        {
            this.CenterOnScreen();
            return;
        }

        WindowStartupLocation = WindowStartupLocation.CenterOwner;
    }
}
