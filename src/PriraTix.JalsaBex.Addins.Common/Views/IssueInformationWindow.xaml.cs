/*
 * Hosts an issue view model in a window split into a left and a right panel, and logs and rethrows
 * any failure raised while its XAML loads. On load it collapses the right-hand columns if the
 * right panel starts hidden, fixes the width to the resulting content, subscribes to the right
 * panel's hide and restore events, centers itself and moves focus. The panel's events are raised
 * again from the window, so owners only need to listen to the window. Focus goes to the right
 * panel only in edit mode with that panel visible, and to the left panel otherwise.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.ExceptionServices;
using System.Windows;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Addins.Common.Utils;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Addins.Common.Services;

namespace PriraTix.JalsaBex.Addins.Common.Views;

public partial class IssueInformationWindow : TypedWindowBase<IssueInformationViewModel>, IFocusControl
{
    private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(typeof(IssueInformationWindow));

    public IssueInformationWindow(IssueInformationViewModel viewModel) : base(viewModel)
    {
        try
        {
            InitializeComponent();
        }
        catch (Exception exception)
        {
            // The unwrapped exception is what gets rethrown, and ExceptionDispatchInfo keeps its
            // original stack trace. Both exceptions are logged when they differ, so the context of
            // the outer one is not lost.
            var rootException = ExceptionHelper.Unwrap(exception);
            Logger.Error(@"Failed to initialize IssueInformationWindow.", exception);
            if (!ReferenceEquals(rootException, exception))
            {
                Logger.Error(@"Unwrapped initialization exception for IssueInformationWindow.", rootException);
            }
            ExceptionDispatchInfo.Capture(rootException).Throw();
        }
    }

    public event EventHandler? HideWindow;
    public event EventHandler? RestoreWindow;

    public void SetInitialFocus()
    {
        if (DataContext is IssueInformationViewModel { IsInEditMode: true } && RightPanel != null && RightPanel.Visibility == Visibility.Visible)
        {
            RightPanel.SetInitialFocus();
        }
        else
        {
            LeftPanel?.SetInitialFocus();
        }
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // The columns must collapse before SizeToContent is switched to Manual and the width is
        // measured, so the measured width already reflects the compact layout.
        ApplyCreationModeLayoutIfNeeded();
        SizeToContent = SizeToContent.Manual;
        MinWidth = ComputeMinimumWidth();
        Width = ComputeMinimumWidth();
        if (RightPanel != null)
        {
            // These handlers forward the panel's events as the window's own HideWindow and
            // RestoreWindow.
            RightPanel.HideWindow += OnRightPanelHideWindow;
            RightPanel.RestoreWindow += OnRightPanelRestoreWindow;
        }
        this.CenterOnScreen();
        SetInitialFocus();
    }

    /// <summary>
    /// With the right panel hidden, the result is the window chrome plus the left panel. For
    /// example, a 900 wide window with 880 wide content and a 400 wide left panel gives 900 - 880 +
    /// 400 = 420. If either panel is missing, it returns the larger of the current width and the
    /// minimum width.
    /// </summary>
    private double ComputeMinimumWidth()
    {
        if (LeftPanel == null || RightPanel == null)
        {
            return Math.Max(ActualWidth, MinWidth);
        }
        if (RightPanel.Visibility != Visibility.Visible)
        {
            return ActualWidth - this.GetContentActualSize().Width + LeftPanel.ActualWidth; // compute minimum width based on left panel only, ignoring right panel
        }
        return ActualWidth;
    }

    private void ApplyCreationModeLayoutIfNeeded()
    {
        // If any of the named grid parts is missing, the layout stays as declared.
        if (RightPanel == null || SplitterColumn == null || RightPanelColumn == null)
        {
            return;
        }

        // Creation mode is active when the right panel is hidden at load time.
        // In that case, remove the splitter gap and hide the right panel column
        // before the window's size is calculated, so the window appears compact
        // from the start instead of appearing broken then resizing.
        if (RightPanel.Visibility != Visibility.Visible)
        {
            SplitterColumn.Width = new GridLength(0);
            RightPanelColumn.MinWidth = 0;
            RightPanelColumn.Width = new GridLength(0);
        }
    }

    private void OnRightPanelRestoreWindow(object? sender, EventArgs e)
    {
        RestoreWindow?.Invoke(this, EventArgs.Empty);
    }

    private void OnRightPanelHideWindow(object? sender, EventArgs e)
    {
        HideWindow?.Invoke(this, EventArgs.Empty);
    }
}
