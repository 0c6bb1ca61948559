/*
 * A WPF control for issue comments that lets the user snip a screen image into a comment while the
 * application's own windows are out of the way. The snip command reads a config setting, hides
 * windows if it is on, asks the view model to add the snipped image, and restores the windows in a
 * finally block so they come back even if capture throws. In add-in mode, hiding and restoring are
 * handed to listeners of the HideWindow and RestoreWindow events. Otherwise the control minimizes
 * this assembly's open windows and records their earlier states. When the view model reports a
 * posted comment, the comment list scrolls to the top.
 */
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Addins.Common.Views.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace PriraTix.JalsaBex.Addins.Common.Views
{
    public partial class IssueComments : UserControl, IFocusControl
    {
        public event EventHandler HideWindow;

        public event EventHandler RestoreWindow;

        public ICommand SnipToolCommand { get; private set; }

        public IssueCommentsViewModel ViewModel => DataContext as IssueCommentsViewModel;

        /// <summary>
        /// Keeps each window's state from before minimizing, so a Maximized window comes back
        /// maximized; it is cleared at the start of every minimize.
        /// </summary>
        private readonly Dictionary<Window, WindowState> windowsStates = new Dictionary<Window, WindowState>();

        /// <summary>
        /// Set in MinimizeWindows and read in RestoreWindows, so restoring follows the setting as
        /// it was when capture started.
        /// </summary>
        private bool minimizeWindows;

        public IssueComments()
        {
            // The command is enabled only when a view model is present and its CanEdit is true; a
            // null view model yields false.
            SnipToolCommand = new RelayCommand(ExecuteSnipTool, o => ViewModel?.CanEdit == true);

            InitializeComponent();

            DataContextChanged += (sender, args) =>
            {
                if (ViewModel != null)
                {
                    // Each new view model gets this handler, so posting a comment scrolls the list
                    // back to the top.
                    ViewModel.CommentPosted += (s, e) => ScrollToTop(s, e);
                }
            };
        }

        public void SetInitialFocus()
        {
            CommentTextBox.SetInitialFocus();
        }

        private void ExecuteSnipTool()
        {
            MinimizeWindows();

            try
            {
                if (!(DataContext is IssueCommentsViewModel vm)) return;

                vm.AddImageWithSnippingTool();
            }
            finally
            {
                RestoreWindows();
            }
        }

        private void MinimizeWindows()
        {
            var minimizeWindowsSetting = JalsaBexUserControl.JalsaBexConfiguration.AppSettings.Settings["minimizeJalsaBexOnSnipToolUse"];
            // The setting counts as on only when the key exists and its value is exactly "1"; a
            // missing key or any other value leaves windows untouched.
            minimizeWindows = minimizeWindowsSetting != null && minimizeWindowsSetting.Value == "1";

            if (!minimizeWindows)
                return;

            var addinViewModel = DataContext as IssueCommentsViewModel;
            if (addinViewModel != null && addinViewModel.JalsaBexViewModel.AddinReference.AddinMode == Models.AddinMode.Addin)
            {
                HideWindow?.Invoke(this, EventArgs.Empty);
                return;
            }

            // Picks windows defined in this assembly, except the capture window and windows
            // already minimized; without an Application it falls back to the window hosting this
            // control.
            var windows = Application.Current != null
                ? Application.Current.Windows.OfType<Window>().Where(win => win.GetType().Assembly == Assembly.GetExecutingAssembly() && win.GetType() != typeof(ScreenCaptureWindow) && win.WindowState != WindowState.Minimized)
                : new List<Window> { Window.GetWindow(this) };

            windowsStates.Clear();

            foreach (var window in windows)
            {
                windowsStates.Add(window, window.WindowState);

                window.WindowStyle = WindowStyle.None;
                window.WindowState = WindowState.Minimized;
            }
        }

        private void RestoreWindows()
        {
            if (!minimizeWindows)
                return;

            var addinViewModel = DataContext as IssueCommentsViewModel;
            if (addinViewModel != null && addinViewModel.JalsaBexViewModel.AddinReference.AddinMode == Models.AddinMode.Addin)
            {
                RestoreWindow?.Invoke(this, EventArgs.Empty);
                return;
            }

            foreach (var windowInfo in windowsStates)
            {
                // Every recorded window gets a single border style back, whatever its style was
                // before, along with its saved state.
                windowInfo.Key.WindowStyle = WindowStyle.SingleBorderWindow;
                windowInfo.Key.WindowState = windowInfo.Value;
            }
        }

        private void ScrollToTop(object sender, EventArgs e)
        {
            ScrollViewerComments?.ScrollToHome();
        }
    }
}
