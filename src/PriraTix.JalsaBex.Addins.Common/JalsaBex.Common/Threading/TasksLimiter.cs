namespace JalsaBex.Common.Threading;

/// <summary>
/// Runs at most a given number of asynchronous operations at a time; the others wait for a free slot.
/// </summary>
public sealed class TasksLimiter : IDisposable
{
    private readonly SemaphoreSlim slots;

    public TasksLimiter(int maxSimultaneousTasks)
    {
        // The initial and the maximum count are the same, so every slot starts free. SemaphoreSlim
        // rejects a maximum below 1.
        slots = new SemaphoreSlim(maxSimultaneousTasks, maxSimultaneousTasks);
    }

    public async Task<T> ExecuteAsync<T>(Func<Task<T>> operation)
    {
        // The wait comes before the try, so a failed wait never releases a slot it did not take.
        await slots.WaitAsync().ConfigureAwait(false);
        try
        {
            return await operation().ConfigureAwait(false);
        }
        finally
        {
            slots.Release();
        }
    }

    public void Dispose() => slots.Dispose();
}
