/*
 * Contract for drawing overlays on a Navisworks view, with an enable flag, a render check, redraw
 * requests, help text and filtering toggles.
 */
using Autodesk.Navisworks.Api;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Frames;

public interface IFrameOverlayRenderer
{
    bool IsEnable { get; set; }

    void RenderOverlays(Graphics graphics, View view);

    bool ShouldRender();

    void RequestRedraw();

    void ShowHelp(string helpMessage);

    void HideHelp();

    void ToggleFilteringOnSectioning(bool enable);

    void ToggleFilteringOnSelectedPinpoints(bool enable);
}
