using Autodesk.Revit.UI;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Utils;

/// <summary>
/// A view opened for the time of an operation: disposing it closes the view again.
/// </summary>
public sealed class UiViewSessionWrapper : IDisposable
{
    public UiViewSessionWrapper(UIView uiView)
    {
        UiView = uiView;
    }

    public UIView UiView { get; }

    public void Dispose()
    {
        // Closes the view on every call, since the wrapper does not track whether it was already
        // closed.
        UiView.Close();
    }
}
