using System.ComponentModel;

namespace PriraTix.JalsaBex.Addins.Common.PresentationUtils;

/// <summary>
/// Watches a task and tells when it has completed; <see cref="TaskCompletion"/> never faults.
/// </summary>
public class NotifyTaskCompletion : INotifyPropertyChanged
{
    public NotifyTaskCompletion(Task task, bool isFailureCritical)
    {
        Task = task;
        IsFailureCritical = isFailureCritical;
        // For a task that has already finished, the notifications are raised here, before anyone
        // can subscribe.
        TaskCompletion = WatchTaskAsync(task);
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public Task Task { get; }

    public Task TaskCompletion { get; }

    /// <summary>Whether the view that started the task cannot go on when the task fails.</summary>
    public bool IsFailureCritical { get; }

    public bool IsCompleted => Task.IsCompleted;

    public bool IsFaulted => Task.IsFaulted;

    public AggregateException Exception => Task.Exception;

    private async Task WatchTaskAsync(Task task)
    {
        try
        {
            // Not resumed on the caller's context, so the notifications are raised on whichever
            // thread completes the task.
            await task.ConfigureAwait(false);
        }
        catch
        {
            // Read through Exception.
        }

        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsCompleted)));
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsFaulted)));
    }
}
