/*
 * Routes Navisworks mouse and keyboard input to the shared OverlayRenderManager singleton so
 * pinpoint overlays can be hovered, clicked, Shift-picked and cancelled. Each overlay handler
 * first asks ShouldRender and does nothing when overlays are off. Mouse moves record the hovered
 * pinpoint, and MouseDown then reads it. A Shift-click starts a picking pass that is committed
 * when Shift is released, and the static flag carries that state between MouseDown and
 * ModifierKeyUp. A click on a hovered pinpoint returns true, the Shift-pick path returns what
 * UpdatePickedPinpoints reports, and other paths return false or defer to the base class.
 */
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Plugins;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Overlays;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks
{
    [Plugin("PriraTix.OverlayInputPlugin", "BIMO")]
    public class OverlayInputPlugin : InputPlugin
    {
        /// <summary>
        /// Set in MouseDown on a Shift-click over a pinpoint and cleared in ModifierKeyUp once the
        /// picks are applied; being static, it is shared by every instance.
        /// </summary>
        public static bool MousePickingSelectionInProgress { get; set; }

        /// <summary>
        /// True after a middle-button press and reset by the next press of any other button; while
        /// true, MouseMove re-renders instead of hit-testing pinpoints.
        /// </summary>
        private bool mouseDown;

        public override bool MouseDown(View view, KeyModifiers modifiers, ushort button, int x, int y, double timeOffset)
        {
            if (!OverlayRenderManager.Instance.ShouldRender())
            {
                return false;
            }

            bool isShiftDown = modifiers.HasFlag(KeyModifiers.Shift);

            switch (button)
            {
                // Middle button
                case 2:
                    this.mouseDown = true;

                    // Navisworks is changing the position of the pinpoints when panning.
                    // That is why we render again just to overwrite the position
                    OverlayRenderManager.Instance.Render();

                    return false;
                default:
                    this.mouseDown = false;
                    break;
            }

            // Only button 1, or any non-middle button with Shift held, gets past here; other
            // buttons without Shift just refresh the overlays.
            if (button != 1 && !isShiftDown)
            {
                OverlayRenderManager.Instance.Render();
                return false;
            }

            // Hovering a pinpoint and clicking
            if (isShiftDown && OverlayRenderManager.Instance.PinpointUnderMouse != null)
            {
                MousePickingSelectionInProgress = true;
                return OverlayRenderManager.Instance.UpdatePickedPinpoints();
            }

            // Clicking a hovered pinpoint
            if (OverlayRenderManager.Instance.PinpointUnderMouse != null)
            {
                OverlayRenderManager.Instance.ViewInModelFromClickedPinpoint();
                // Returning true reports the click as handled by the plugin.
                return true;
            }

            // Reached by a plain left-click on empty space, or by a Shift-click with no pinpoint
            // under the mouse.
            OverlayRenderManager.Instance.CancelFromVoidClicked();
            return false;
        }

        public override bool ModifierKeyUp(View view, KeyModifiers modifier, double timeOffset)
        {
            if (!OverlayRenderManager.Instance.ShouldRender())
            {
                return false;
            }

            if (!modifier.HasFlag(KeyModifiers.Shift))
            {
                return false;
            }

            // Picks gathered during the Shift-click phase are applied only once Shift is released;
            // the flag is then cleared and the view redrawn.
            if (MousePickingSelectionInProgress)
            {
                OverlayRenderManager.Instance.ApplySelectedPinpointsFromPicking();
                MousePickingSelectionInProgress = false;
                OverlayRenderManager.Instance.Render();
            }

            return false;
        }

        public override bool ModifierKeyDown(View view, KeyModifiers modifier, double timeOffset)
        {
            if (!OverlayRenderManager.Instance.ShouldRender())
            {
                return false;
            }

            OverlayRenderManager.Instance.Render();
            return false;
        }

        public override bool KeyUp(View view, KeyModifiers modifier, ushort key, double timeOffset)
        {
            // Escape cancels the same way a click on empty space does, but the key is always
            // passed on to the base handler.
            if (key == (ushort)System.Windows.Forms.Keys.Escape)
            {
                if (OverlayRenderManager.Instance.ShouldRender())
                {
                    OverlayRenderManager.Instance.CancelFromVoidClicked();
                }
            }

            return base.KeyUp(view, modifier, key, timeOffset);
        }

        public override bool MouseMove(View view, KeyModifiers modifiers, int x, int y, double timeOffset)
        {
            if (!OverlayRenderManager.Instance.ShouldRender())
            {
                return false;
            }

            if (this.mouseDown)
            {
                OverlayRenderManager.Instance.Render();
                return false;
            }

            // The hover state set here is what MouseDown later reads as PinpointUnderMouse.
            OverlayRenderManager.Instance.SetPinpointUnderMouse(x, y);

            return false;
        }
    }
}
