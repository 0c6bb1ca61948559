/*
 * Runs the given action when disposed and ignores later Dispose calls; a null callback is rejected
 * at construction.
 */
namespace PriraTix.JalsaBex.Addins.Common.Commands;

public sealed class DisposableCallback : IDisposable
{
    private bool isDisposed = false;
    private readonly Action callback;

    public DisposableCallback(Action callback)
    {
        _ = callback ?? throw new ArgumentNullException(nameof(callback));

        this.callback = callback;
    }

    public void Dispose()
    {
        if (isDisposed)
        {
            return;
        }

        callback?.Invoke();
        // The flag is set only after the callback returns, so if the callback throws, a later
        // Dispose runs it again.
        isDisposed = true;
    }
}
