using System.Windows.Threading;
using PriraTix.JalsaBex.Addins.Common.Views;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels;

/// <summary>
/// Shows the progress dialog of a running work on a thread of its own, so the dialog stays responsive while the
/// host's UI thread is busy; disposing it ends the work's dialog.
/// </summary>
public sealed class ProgressWorkerUIContext : IDisposable
{
    private readonly ProgressViewModel progressViewModel;
    private ProgressWindow window;
    private Thread thread;

    public ProgressWorkerUIContext(ProgressViewModel progressViewModel)
    {
        this.progressViewModel = progressViewModel;
    }

    /// <summary>Starts showing the progress dialog of <paramref name="progressViewModel"/> over the window <paramref name="ownerHandle"/>.</summary>
    public static ProgressWorkerUIContext BeginProgress(IntPtr ownerHandle, ProgressViewModel progressViewModel)
    {
        var context = new ProgressWorkerUIContext(progressViewModel);
        context.Start(ownerHandle);
        return context;
    }

    public void Start(IntPtr ownerHandle)
    {
        using var shown = new ManualResetEventSlim();
        // A WPF window needs an STA thread that runs its own dispatcher loop. Dispatcher.Run
        // blocks here for the life of the dialog.
        thread = new Thread(() =>
        {
            window = new ProgressWindow(progressViewModel, ownerHandle);
            window.Show();
            shown.Set();
            Dispatcher.Run();
        });
        thread.SetApartmentState(ApartmentState.STA);
        // A background thread does not keep the process alive if the dialog is never closed.
        thread.IsBackground = true;
        thread.Start();
        // Waits until the window exists, so a Dispose right after Start finds it.
        shown.Wait();
    }

    public void Dispose()
    {
        // Cleared first, because the dialog cannot be closed while Processing is true. Close must
        // then run on the window's own thread.
        progressViewModel.Processing = false;
        window?.Dispatcher.Invoke(() => window.Close());
    }
}
