/*
 * Lets the user pick a 3D point in the Navisworks view through an item picker plugin, showing a
 * help tooltip while picking. The base service starts picking, which shows the help text for the
 * picking mode and hooks the keyboard. The plugin's PickedItemResult event finishes picking with
 * the exported point, or with null when no point was picked. Pressing Escape or cancelling unhooks
 * the keyboard, cancels the plugin and hides the help.
 */
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Plugins;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Frames;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.Utils;
using PriraTix.JalsaBex.Addins.Common.Properties;
using System;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Utils
{
    internal class UserPointPicker : UserPointPickerServiceBase
    {
        private readonly IFrameOverlayRenderer frameOverlayRenderer;

        private WindowsNativeKeyboardInput windowsNativeKeyboardInput;
        private ItemPickerPlugin pickerPlugin;

        /// <summary>
        /// The plugin is loaded in the constructor, so a missing plugin leaves pickerPlugin null
        /// for this instance's whole life.
        /// </summary>
        public UserPointPicker(IFrameOverlayRenderer frameOverlayRenderer)
        {
            this.frameOverlayRenderer = frameOverlayRenderer;

            this.LoadPickerPlugin();
        }

        private void LoadPickerPlugin()
        {
            var pluginRecord = global::Autodesk.Navisworks.Api.Application.Plugins.FindPlugin("PriraTix.ItemPickerPlugin.BIMO");
            // The result is null when the plugin record is not found or does not load as an
            // ItemPickerPlugin.
            this.pickerPlugin = pluginRecord?.LoadPlugin() as ItemPickerPlugin;
        }

        /// <summary>
        /// Does nothing when no plugin was loaded. Each call creates a new keyboard hook, and the
        /// result handler is removed before it is added so repeated calls leave one subscription.
        /// </summary>
        public void ActivateOneTimePicking(string helpMessage)
        {
            if (this.pickerPlugin != null)
            {
                this.frameOverlayRenderer.ShowHelp(helpMessage);

                this.windowsNativeKeyboardInput = new WindowsNativeKeyboardInput(IntPtr.Zero);
                this.windowsNativeKeyboardInput.WindowsNativeKeyboardKeyPressed += this.WindowsNativeKeyboardInput_KeyPressed;
                this.pickerPlugin.StartPicking();

                this.pickerPlugin.PickedItemResult -= this.PickerPlugin_PickedItemResult;
                this.pickerPlugin.PickedItemResult += this.PickerPlugin_PickedItemResult;
            }
        }

        private void PickerPlugin_PickedItemResult(object sender, PickItemResult itemResult)
        {
            this.frameOverlayRenderer.HideHelp();
            this.Finish(
                itemResult?.Point == null
                    ? null
                    : NavisworksHelpers.GetExportablePoint3D(
                        global::Autodesk.Navisworks.Api.Application.ActiveDocument,
                        itemResult.Point));
        }

        private void WindowsNativeKeyboardInput_KeyPressed(object sender, EventArgs e)
        {
            if (WindowsNativeKeyboardInput.KeyPressed(WindowsNativeVirtualKeys.VK_ESCAPE))
            {
                this.Reset();
            }
        }

        protected override void OnStartPicking()
        {
            // Only issue creation and manual location modes start picking; any other mode does
            // nothing.
            if (this.PickingMode == PickingMode.CreateIssue)
            {
                this.ActivateOneTimePicking(Common.Properties.Resources.LocalizeIssueHelperTooltip);
            }
            else if (this.PickingMode == PickingMode.AddLocation)
            {
                this.ActivateOneTimePicking(Common.Properties.Resources.AddManualLocationHelperTooltip);
            }
        }

        protected override void OnCancelPicking()
        {
            this.Reset();
        }

        /// <summary>
        /// Unhooks and disposes the keyboard input if one exists, cancels plugin picking when a
        /// plugin is loaded, and always hides the help tooltip.
        /// </summary>
        private void Reset()
        {
            if (this.windowsNativeKeyboardInput != null)
            {
                this.windowsNativeKeyboardInput.WindowsNativeKeyboardKeyPressed -= this.WindowsNativeKeyboardInput_KeyPressed;
                this.windowsNativeKeyboardInput.Dispose();
            }
            this.pickerPlugin?.CancelPicking();
            this.frameOverlayRenderer.HideHelp();
        }
    }
}
