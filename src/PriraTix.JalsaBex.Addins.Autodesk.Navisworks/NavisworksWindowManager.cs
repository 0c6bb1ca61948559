/*
 * Supplies the Navisworks main window handle, read from ComponentManager.ApplicationWindow, to the
 * shared window manager base.
 */
using Autodesk.Windows;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Addins.Common.Services;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks
{
    public class NavisworksWindowManager : WindowManagerBase
    {
        public override nint MainWindowHandle => ComponentManager.ApplicationWindow;
    }
}
