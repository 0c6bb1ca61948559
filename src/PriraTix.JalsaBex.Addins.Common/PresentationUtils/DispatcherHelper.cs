using System.Windows.Threading;

namespace PriraTix.JalsaBex.Addins.Common.PresentationUtils;

/// <summary>
/// Runs work on a dispatcher's thread and hands what it throws there to the caller's handler.
/// </summary>
public static class DispatcherHelper
{
    public static void TryInvoke(Dispatcher dispatcher, Action action, Action<Exception> handleError)
    {
        // Invoke is synchronous: the caller waits for the action, and handleError also runs on the
        // dispatcher's thread.
        dispatcher.Invoke(() =>
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                handleError(ex);
            }
        });
    }
}
