using System.Threading;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Utils;

/// <summary>
/// Sets a new <typeparamref name="T"/> as the thread's synchronization context until disposed, then puts the previous one back.
/// </summary>
public sealed class SynchronizationContextOverride<T> : IDisposable where T : SynchronizationContext, new()
{
    private readonly SynchronizationContext previousContext;

    public SynchronizationContextOverride()
    {
        // Captured before replacing, so Dispose restores it even when it was null. Create and
        // dispose on the same thread, because the context is per thread.
        previousContext = SynchronizationContext.Current;
        SynchronizationContext.SetSynchronizationContext(new T());
    }

    public void Dispose()
    {
        SynchronizationContext.SetSynchronizationContext(previousContext);
    }
}
