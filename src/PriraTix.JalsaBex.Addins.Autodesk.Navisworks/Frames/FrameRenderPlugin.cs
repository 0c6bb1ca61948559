/*
 * A Navisworks render plugin that passes overlay drawing to the IFrameOverlayRenderer taken from
 * the IoC container. It turns the renderer's IsEnable off when a main-document transaction begins
 * and back on when it ends, so OverlayRender skips drawing during a transaction. The handlers are
 * attached in OnLoaded and detached when the GUI is being destroyed.
 */
using System;

using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Plugins;

using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Services;

using Unity;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Frames;

[Plugin("PriraTix.FrameRenderPlugin", "BIMO")]
public class FrameRenderPlugin : RenderPlugin
{
    private IFrameOverlayRenderer frameRenderer;

    private IFrameOverlayRenderer FrameRenderer
    {
        get
        {
            // Resolved on first use and cached. If the resolve yields null, the ??= tries again on
            // each later access, and the null checks below then skip work.
            return frameRenderer ??= IocContainer.Instance.Resolve<IFrameOverlayRenderer>();
        }
    }

    public FrameRenderPlugin()
    {
        // Runs before any FrameRenderer access so the container is set up before the first
        // Resolve.
        NavisworksBootstrapper.InitializeIfNeeded();
    }

    protected override void OnLoaded()
    {
        global::Autodesk.Navisworks.Api.Application.MainDocument.TransactionBeginning += DocumentTransaction_Beginning;
        global::Autodesk.Navisworks.Api.Application.MainDocument.TransactionEnded += DocumentTransaction_Ended;
        global::Autodesk.Navisworks.Api.Application.GuiDestroying += Application_GuiDestroying;
        // The renderer starts disabled and is enabled only after the first transaction ends.
        DisableFrameOverlayRenderer();
    }

    private void DisableFrameOverlayRenderer()
    {
        if (FrameRenderer == null)
        {
            return;
        }
        FrameRenderer.IsEnable = false;
    }

    private void EnableFrameOverlayRenderer()
    {
        if (FrameRenderer == null)
        {
            return;
        }
        FrameRenderer.IsEnable = true;
    }

    private void DocumentTransaction_Beginning(object sender, EventArgs e)
    {
        DisableFrameOverlayRenderer();
    }

    private void DocumentTransaction_Ended(object sender, EventArgs e)
    {
        // Leaves the renderer disabled when there is no active document.
        if (global::Autodesk.Navisworks.Api.Application.ActiveDocument == null)
        {
            return;
        }

        EnableFrameOverlayRenderer();
    }

    /// <summary>
    /// Removes all three handlers, this one included, and disables the renderer so nothing draws
    /// during shutdown.
    /// </summary>
    private void Application_GuiDestroying(object sender, EventArgs e)
    {
        global::Autodesk.Navisworks.Api.Application.MainDocument.TransactionBeginning -= DocumentTransaction_Beginning;
        global::Autodesk.Navisworks.Api.Application.MainDocument.TransactionEnded -= DocumentTransaction_Ended;
        global::Autodesk.Navisworks.Api.Application.GuiDestroying -= Application_GuiDestroying;
        DisableFrameOverlayRenderer();
    }

    public override void OverlayRender(View view, Graphics graphics)
    {
        if (FrameRenderer != null && FrameRenderer.IsEnable)
        {
            FrameRenderer.RenderOverlays(graphics, view);
        }
    }
}
