/*
 * Ties pinpoint overlay drawing into the Navisworks render pass. Drawing is switched off when a
 * document transaction begins and back on when one ends with an active document, so RenderOverlays
 * runs only between transactions. The event subscriptions made on load are removed again when the
 * GUI is destroyed.
 */
using System;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Plugins;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Overlays;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks
{
    [Plugin("PriraTix.OverlayRenderPlugin", "BIMO")]
    public class OverlayRenderPlugin : RenderPlugin
    {
        protected override void OnLoaded()
        {
            Application.MainDocument.TransactionBeginning += this.Transaction_Beginning;
            Application.MainDocument.TransactionEnded += this.Transaction_Ended;

            Application.GuiDestroying += this.GuiDestroying;

            // Drawing starts disabled; the first transaction that ends with an active document
            // turns it on.
            OverlayRenderManager.Instance.EnablePinpoint = false;
        }

        private void GuiDestroying(object sender, EventArgs e)
        {
            Application.MainDocument.TransactionBeginning -= this.Transaction_Beginning;
            Application.MainDocument.TransactionEnded -= this.Transaction_Ended;
            Application.GuiDestroying -= this.GuiDestroying;
            OverlayRenderManager.Instance.EnablePinpoint = false;
        }

        private void Transaction_Beginning(object sender, EventArgs e)
        {
            OverlayRenderManager.Instance.EnablePinpoint = false;
        }

        private void Transaction_Ended(object sender, EventArgs e)
        {
            // With no active document, drawing stays disabled after the transaction.
            if (Application.ActiveDocument == null)
            {
                return;
            }

            OverlayRenderManager.Instance.EnablePinpoint = true;
        }

        public override void OverlayRender(View view, Graphics graphics)
        {
            if (OverlayRenderManager.Instance.EnablePinpoint)
            {
                OverlayRenderManager.Instance.RenderOverlays(graphics, view);
            }
        }

        public override BoundingBox3D MakeRenderBoundingBox(View viewer)
        {
            // An empty box is stored on first use, so this override never returns null to
            // Navisworks.
            if (OverlayRenderManager.Instance.PinpointsBoundingBox == null)
            {
                OverlayRenderManager.Instance.PinpointsBoundingBox = BoundingBox3D.Empty;
            }

            return OverlayRenderManager.Instance.PinpointsBoundingBox;
        }
    }
}
