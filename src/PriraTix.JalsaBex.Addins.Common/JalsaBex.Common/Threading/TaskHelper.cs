using System.Globalization;

namespace JalsaBex.Common.Threading;

/// <summary>
/// RunSync blocks the calling thread until the operation ends. GetResult rethrows the operation's
/// own exception, not an AggregateException.
/// </summary>
public static class TaskHelper
{
    /// <summary>
    /// Waits for an asynchronous operation from synchronous code, running it on the thread pool so that
    /// it cannot dead-lock on the caller's synchronization context.
    /// </summary>
    public static void RunSync(Func<Task> operation) => Task.Run(operation).GetAwaiter().GetResult();

    /// <inheritdoc cref="RunSync(Func{Task})"/>
    public static T RunSync<T>(Func<Task<T>> operation) => Task.Run(operation).GetAwaiter().GetResult();

    /// <summary>
    /// Runs an action on the thread pool with the caller's culture, so resources keep the user's language.
    /// </summary>
    public static Task RunTaskWithCurrentCulture(Action action)
    {
        // Read on the calling thread, because the lambda below runs on a pool thread.
        var culture = CultureInfo.CurrentCulture;
        var uiCulture = CultureInfo.CurrentUICulture;

        return Task.Run(() =>
        {
            // Set on whichever pool thread runs the action, before the action runs.
            CultureInfo.CurrentCulture = culture;
            CultureInfo.CurrentUICulture = uiCulture;
            action();
        });
    }
}
