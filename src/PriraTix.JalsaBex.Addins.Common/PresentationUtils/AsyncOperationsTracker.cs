/*
 * Tracks a view's asynchronous operations. RegisterTask adds an operation, notifies
 * HasPendingOperations and hooks OnCompleted to the operation's never-faulting completion task.
 * OnCompleted notifies again; for a faulted operation it raises TaskFailed and may show the error
 * dialog. The list is locked on each access because completions run on thread-pool threads.
 */
using System.ComponentModel;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Services;
using Unity;

namespace PriraTix.JalsaBex.Addins.Common.PresentationUtils;

/// <summary>
/// Keeps the asynchronous operations of a view and tells whether some are still running.
/// A failed operation raises <see cref="TaskFailed"/>; a tracker told to handle exceptions also shows the error itself.
/// </summary>
public class AsyncOperationsTracker : INotifyPropertyChanged
{
    private readonly bool tryToHandleException;
    /// <summary>
    /// Entries are never removed, so HasPendingOperations and WaitAllAsync scan all of them.
    /// </summary>
    private readonly List<NotifyTaskCompletion> operations = new();

    public AsyncOperationsTracker(bool tryToHandleException)
    {
        this.tryToHandleException = tryToHandleException;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public event EventHandler<NotifyTaskCompletionEventArgs> TaskFailed;

    public bool HasPendingOperations
    {
        get
        {
            lock (operations)
            {
                return operations.Any(o => !o.IsCompleted);
            }
        }
    }

    public void RegisterTask(NotifyTaskCompletion operation)
    {
        lock (operations)
        {
            operations.Add(operation);
        }

        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HasPendingOperations)));
        // TaskScheduler.Default runs OnCompleted on the thread pool, so PropertyChanged and
        // TaskFailed may fire off the UI thread.
        operation.TaskCompletion.ContinueWith(_ => OnCompleted(operation), TaskScheduler.Default);
    }

    public Task WaitAllAsync()
    {
        lock (operations)
        {
            return Task.WhenAll(operations.Select(o => o.TaskCompletion));
        }
    }

    private void OnCompleted(NotifyTaskCompletion operation)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HasPendingOperations)));

        if (!operation.IsFaulted)
            return;

        TaskFailed?.Invoke(this, new NotifyTaskCompletionEventArgs(operation));

        if (tryToHandleException)
        {
            // InnerException takes the first error out of the AggregateException that
            // Task.Exception wraps it in.
            IocContainer.Instance.Resolve<IDialogService>().DisplayUnhandledException(Properties.Resources.Error_Unexpected, operation.Exception?.InnerException);
        }
    }
}
