/*
 * Provides the native handle of the WPF application's main window, looked up on first use and
 * cached for the life of the instance.
 */
using System;
using System.Windows;
using PriraTix.JalsaBex.Addins.Common.Services;

namespace PriraTix.JalsaBex.Addins.Common.PresentationUtils
{
    public class WpfWindowManager : WindowManagerBase
    {
        private readonly System.Windows.Threading.Dispatcher dispatcher;
        private IntPtr? mainWindowHandle;

        /// <summary>
        /// The cache keeps IntPtr.Zero as well, so a main window that appears after the first read
        /// is not picked up.
        /// </summary>
        public override IntPtr MainWindowHandle => mainWindowHandle ??= GetMainWindowHandle(dispatcher);

        public WpfWindowManager(System.Windows.Threading.Dispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
        }

        private static IntPtr GetMainWindowHandle(System.Windows.Threading.Dispatcher dispatcher)
        {
            if (!dispatcher.CheckAccess())
            {
                // From another thread, the lookup runs synchronously on the dispatcher's thread,
                // because WPF windows may only be accessed there.
                return dispatcher.Invoke(() => GetMainWindowHandle(dispatcher));
            }
            else
            {
                // Zero when there is no Application or main window. WindowInteropHelper also
                // returns Zero for a window whose native handle has not been created yet.
                return Application.Current?.MainWindow != null
                   ? new System.Windows.Interop.WindowInteropHelper(Application.Current.MainWindow).Handle
                   : IntPtr.Zero;
            }
        }
    }
}
