using System.Diagnostics;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Addins.Common.Views;

namespace PriraTix.JalsaBex.Addins.Common.PresentationUtils;

public static class ProgressDialogWrapper
{
    /// <summary>
    /// Shows the progress dialog over the host's main window until the work completes, keeping the UI thread's
    /// message loop running so the work can go on on it; then gives back the work's failure, if any.
    /// </summary>
    public static void ShowProgressDialog(ProgressViewModel progressViewModel, Task work)
    {
        var window = new ProgressWindow(progressViewModel, Process.GetCurrentProcess().MainWindowHandle);
        // Closes the window on its own thread once the work ends, whether it succeeded or failed.
        work.ContinueWith(_ => window.Dispatcher.Invoke(() =>
        {
            progressViewModel.Processing = false;
            window.Close();
        }), TaskScheduler.Default);

        // Skipped for work that has already finished, because its continuation may close the
        // window first.
        if (!work.IsCompleted)
            window.ShowDialog();

        // Rethrows the work's first exception unwrapped, not as an AggregateException.
        work.GetAwaiter().GetResult();
    }
}
