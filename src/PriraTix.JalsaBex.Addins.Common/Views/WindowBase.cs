using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Common.Views;

/// <summary>
/// Base of the add-ins' windows: initializes the view model when the window loads, shows the modal views and
/// progress dialogs the view model asks for, and closes the window when the view model sets its DialogResult.
/// </summary>
public abstract class WindowBase : Window
{
    private readonly ViewModel viewModel;

    /// <summary>
    /// Creates the window without a view model (XAML design time).
    /// </summary>
    protected WindowBase()
    {
    }

    protected WindowBase(ViewModel viewModel)
    {
        this.viewModel = viewModel;
        DataContext = viewModel;

        viewModel.PropertyChanged += ViewModel_PropertyChanged;
        viewModel.ShowModalView += ViewModel_ShowModalView;
        viewModel.BeginProgressDialog += ViewModel_BeginProgressDialog;

        // The view model is initialized only after the window has loaded, and receives the window
        // itself.
        Loaded += async (_, _) => await viewModel.InitializeBase(this);
        Closing += WindowBase_Closing;
    }

    private IntPtr Handle => new WindowInteropHelper(this).Handle;

    private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Only a non-null DialogResult closes the window; setting it back to null does nothing.
        if (e.PropertyName != nameof(ViewModel.DialogResult) || viewModel.DialogResult is null)
            return;

        // Queued on the window's dispatcher, so the close happens after the property change has
        // been handled.
        Dispatcher.BeginInvoke(new Action(() =>
        {
            try
            {
                // Closes a window shown with ShowDialog and gives the result to its caller.
                DialogResult = viewModel.DialogResult;
            }
            catch (InvalidOperationException)
            {
                // The window was not shown as a dialog.
                Close();
            }
        }));
    }

    private void ViewModel_ShowModalView(object sender, ShowModalViewEventArgs e)
    {
        // ViewType must be a WindowBase with a constructor taking the view model. The result is
        // true only when the dialog returns true.
        var view = (WindowBase)Activator.CreateInstance(e.ViewType, e.ViewModel);
        view.Owner = this;
        e.DialogResult = view.ShowDialog() == true;
    }

    private void ViewModel_BeginProgressDialog(object sender, BeginProgressDialogEventArgs e)
    {
        e.ProgressWorkerUiContext = new ProgressWorkerUIContext(e.ProgressViewModel);
        e.ProgressWorkerUiContext.Start(Handle);
    }

    private void WindowBase_Closing(object sender, CancelEventArgs e)
    {
        // The view model can refuse to close. The handlers are detached only when the window
        // really closes.
        if (!viewModel.RequestCloseView().CanClose)
        {
            e.Cancel = true;
            return;
        }

        viewModel.PropertyChanged -= ViewModel_PropertyChanged;
        viewModel.ShowModalView -= ViewModel_ShowModalView;
        viewModel.BeginProgressDialog -= ViewModel_BeginProgressDialog;
    }
}

/// <summary>
/// A <see cref="WindowBase"/> that exposes its view model with its own type.
/// </summary>
public abstract class TypedWindowBase<TViewModel> : WindowBase where TViewModel : ViewModel
{
    /// <summary>
    /// Creates the window without a view model (XAML design time).
    /// </summary>
    protected TypedWindowBase()
    {
    }

    protected TypedWindowBase(TViewModel viewModel) : base(viewModel)
    {
        ViewModel = viewModel;
    }

    public TViewModel ViewModel { get; }
}
