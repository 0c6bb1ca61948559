/*
 * Progress window that will not close while its view model is processing and requests cancellation
 * instead. Once loaded, it captures its native handle and centers itself over the owner or the
 * screen, and it centers again on every view model property change. On close it clears the owner
 * and shuts down its dispatcher at background priority, which ends the dispatcher loop that runs
 * this window.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using PriraTix.JalsaBex.Addins.Common.Utils;
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Common.Views;

public partial class ProgressWindow : Window
{
    private readonly ProgressViewModel viewModel = null!;
    private IntPtr ownerWindow;
    private IntPtr thisWindowHandle;

    protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
    {
        // A close during work only requests cancellation and keeps the window open. A close after
        // Processing turns false goes through.
        if (viewModel.Processing)
        {
            viewModel.Cancel();
            e.Cancel = true;
        }
        base.OnClosing(e);
    }

    public ProgressWindow(ProgressViewModel progressViewModel, IntPtr owner)
    {
        this.ownerWindow = owner;
        Loaded += (sender, args) =>
        {
            // The native handle exists only once the window is loaded, which is why it is read
            // here.
            thisWindowHandle = new WindowInteropHelper(this).Handle;

            CenterWindowToParentOrScreen();
        };

        Closed += (sender, args) =>
        {
            ownerWindow = IntPtr.Zero;
            WindowHelper.SetOwnerWindow(this, ownerWindow);
            Dispatcher.BeginInvokeShutdown(DispatcherPriority.Background);
        };

        InitializeComponent();
        viewModel = new ProgressViewModel(new CancellationTokenSource());
        DataContext = viewModel;

        // Keep a reference to the view model and listen for changes.
        viewModel = progressViewModel;

        // Attach a property changed listener to keep the window centered.
        viewModel.PropertyChanged += (sender, args) =>
        {
            CenterWindowToParentOrScreen();

            // An empty Invoke at Render priority blocks until queued rendering has run, so the
            // busy indicator repaints after each change.
            BusyIndicator.Dispatcher.Invoke(DispatcherPriority.Render, () => { });
        };

        InitializeComponent();
        DataContext = progressViewModel;
    }
}
