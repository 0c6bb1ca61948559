namespace PriraTix.JalsaBex.Addins.Common.Utils;

/// <summary>
/// A progress report that also carries the token of the work it reports on.
/// </summary>
public class ProgressWithCancellation<T> : Progress<T>
{
    public ProgressWithCancellation(Action<T> handler, CancellationToken cancellationToken) : base(handler)
    {
        CancellationToken = cancellationToken;
    }

    public CancellationToken CancellationToken { get; }

    /// <summary>
    /// Progress&lt;T&gt;.Report is an explicit interface member. This exposes it, and the handler
    /// runs on the context captured at construction.
    /// </summary>
    public void Report(T value) => ((IProgress<T>)this).Report(value);
}
