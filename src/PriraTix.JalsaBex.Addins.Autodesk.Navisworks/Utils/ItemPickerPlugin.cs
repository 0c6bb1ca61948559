/*
 * A tool plugin that lets the user pick one item in the 3D view. StartPicking makes this plugin
 * the active tool and remembers the tool it replaced. Mouse moves hit-test under the cursor and
 * move a dot overlay, which is drawn while something is under it. A click over an item, or Escape,
 * ends picking, raises PickedItemResult with the hit (null on cancel) and puts the earlier tool
 * back.
 */
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Plugins;
using System;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Overlays;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Utils
{
    [Plugin("PriraTix.ItemPickerPlugin", "BIMO")]
    public class ItemPickerPlugin : ToolPlugin
    {
        /// <summary>
        /// Holds the last hit with a non-null point; it is null when the cursor is over empty space
        /// and after a pick finishes.
        /// </summary>
        private PickItemResult itemUnderMouse;

        /// <summary>
        /// Created on the first StartPicking and reused for later picks.
        /// </summary>
        private DotOverlay itemPickerOverlay;
        private bool pickingInProgress;
        /// <summary>
        /// The tool that was active when picking started; FinishPicking restores it.
        /// </summary>
        private Tool toolToRestoreAfterPick;

        public event EventHandler<PickItemResult> PickedItemResult;

        public void StartPicking()
        {
            if (itemPickerOverlay is null)
            {
                itemPickerOverlay = new DotOverlay();
            }

            itemUnderMouse = null;
            pickingInProgress = true;
            toolToRestoreAfterPick = Application.MainDocument.Tool.Value;
            Application.MainDocument.Tool.SetCustomToolPlugin(this);
        }

        public override bool MouseDown(View view, KeyModifiers modifiers, ushort button, int x,
            int y, double timeOffset)
        {
            // While picking, every click is consumed by returning true. Over empty space
            // ProceedPickedItem does nothing, so picking simply continues.
            if (pickingInProgress)
            {
                ProceedPickedItem();

                return true;
            }

            return false;
        }

        public override bool KeyDown(View view, KeyModifiers modifier, ushort key,
            double timeOffset)
        {
            // 27 is the key code for Escape.
            const ushort keyIsEscape = 27;

            if (key == keyIsEscape)
            {
                // Escape goes through FinishPicking with cancel set, so subscribers receive null
                // and the saved tool is restored. Returning false leaves the key for other
                // handlers.
                CancelPicking();

                return false;
            }

            return base.KeyDown(view, modifier, key, timeOffset);
        }

        public override bool MouseMove(View view, KeyModifiers modifiers, int x, int y,
            double timeOffset)
        {
            if (pickingInProgress)
            {
                UpdateItemUnderMouse(view, x, y);
            }

            return false;
        }

        public void CancelPicking()
        {
            FinishPicking(cancel: true);
        }

        private void ProceedPickedItem()
        {
            if (itemUnderMouse?.Point != null)
            {
                FinishPicking();
            }
        }

        private void FinishPicking(bool cancel = false)
        {
            pickingInProgress = false;

            if (cancel)
            {
                itemUnderMouse = null;
            }

            // Subscribers get null on cancel and the hit item otherwise. The field is cleared
            // afterwards so the next session starts empty.
            PickedItemResult?.Invoke(this, itemUnderMouse);
            itemUnderMouse = null;
            Application.MainDocument.Tool.Value = toolToRestoreAfterPick;
        }

        private void UpdateItemUnderMouse(View view, double xScreenPosition, double yScreenPosition)
        {
            // The coordinates come from MouseMove's ints, so the casts back to int lose nothing.
            var result = view.PickItemFromPoint((int)xScreenPosition, (int)yScreenPosition);

            if (result?.Point != null)
            {
                itemUnderMouse = result;
                itemPickerOverlay.Update2DPosition(xScreenPosition, yScreenPosition);
            }
            else
            {
                itemUnderMouse = null;
            }
        }

        public override void OverlayRender(View view, Graphics graphics)
        {
            if (itemUnderMouse is not null)
            {
                // The null-conditional skips drawing if no StartPicking has created the overlay
                // yet.
                itemPickerOverlay?.DrawOnView(graphics);
            }
        }
    }
}
