using System.Windows.Input;

namespace PriraTix.JalsaBex.Addins.Common.Utils;

/// <summary>
/// Shows the wait cursor over the add-in's windows until disposed, then puts back the cursor that was there.
/// </summary>
public sealed class WaitCursor : IDisposable
{
    private readonly Cursor previousCursor;

    /// <summary>
    /// Must run on the UI thread. Nested instances must be disposed in reverse order so each one
    /// restores the right cursor.
    /// </summary>
    public WaitCursor()
    {
        previousCursor = Mouse.OverrideCursor;
        Mouse.OverrideCursor = Cursors.Wait;
    }

    public void Dispose()
    {
        Mouse.OverrideCursor = previousCursor;
    }
}
