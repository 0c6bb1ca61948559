/*
 * An AutoCAD extension application whose Initialize only subscribes to the Idle event; all real
 * setup happens on the first idle pass. That pass bootstraps the IoC container, resolves the
 * command manager, adds a JalsaBex ribbon tab with three buttons, and builds a palette docked on
 * the right that hosts the JalsaBex user control. Every idle pass, including the first, then runs
 * the next queued operation from the command manager. The setup order matters, because the
 * palette's data context comes from the command manager resolved just before it.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using Autodesk.Windows;
using PriraTix.JalsaBex.Addins.Autodesk.AutoCAD.Commands;
using PriraTix.JalsaBex.Addins.Autodesk.AutoCAD.Commands.RibbonCommands;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.Views.Controls;
using System;
using System.Collections.Generic;
using System.Windows.Interop;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using System.Windows.Media.Imaging;
using System.Drawing;
using Autodesk.AutoCAD.Geometry;
using Unity;

namespace PriraTix.JalsaBex.Addins.Autodesk.AutoCAD
{
    public class JalsaBexApp : IExtensionApplication
    {
        /// <summary>
        /// The palette stays null until the first idle pass, so toggling it before then does
        /// nothing.
        /// </summary>
        private PaletteSet palette;
        private JalsaBexUserControl userControl;
        /// <summary>
        /// Set once setup has finished, so that the bootstrap, ribbon and palette are created only
        /// once.
        /// </summary>
        private bool isInitialized;

        /// <summary>
        /// This is null until the first idle pass resolves it from the container.
        /// </summary>
        public AutoCadCommandManager CommandManager { get; set; }

        public void Initialize()
        {
            Application.Idle += Application_OnIdle;
        }

        public void Terminate()
        {
            // Unsubscribing also stops the processing of queued operations.
            Application.Idle -= Application_OnIdle;
        }

        private void Application_OnIdle(object sender, EventArgs e)
        {
            if (!isInitialized)
            {
                // Bootstrapping runs before the Resolve calls below, which read from
                // IocContainer.Instance.
                var autoCadBootstrapper = new AutoCadBootstrapper();
                autoCadBootstrapper.Initialize();
                CommandManager = IocContainer.Instance.Resolve<AutoCadCommandManager>();
                CreateJalsaBexRibbon();
                // This must follow the CommandManager assignment, because the user control's
                // DataContext is taken from CommandManager.MainWindowViewModel.
                CreatePalette();

                isInitialized = true;
            }

            // Only one queued operation runs per idle event, so a queue of several operations is
            // drained across successive idle passes.
            CommandManager.OperationQueueManager.ExecuteNextOperation();
        }

        private void CreateJalsaBexRibbon()
        {
            var ribbon = ComponentManager.Ribbon;
            // When the ribbon is not available, the tab and its buttons are skipped without any
            // error.
            if (ribbon != null)
            {
                var mainRibbonTab = new RibbonTab()
                {
                    Title = Resources.JalsaBex,
                    Id = "JalsaBex_MAIN_RIBBON",
                };

                ribbon.Tabs.Add(mainRibbonTab);

                AddJalsaBexRibbon(mainRibbonTab);
            }
        }

        private void AddJalsaBexRibbon(RibbonTab mainRibbonTab)
        {
            // The open button toggles palette visibility through this app instance.
            var ribbonButtonOpenJalsaBex = new RibbonButton
            {
                Text = Resources.OpenJalsaBex,
                ShowText = true,
                ShowImage = true,
                LargeImage = GetImage(Resources.BIM_1_32x32.GetHbitmap()),
                Orientation = System.Windows.Controls.Orientation.Vertical,
                Size = RibbonItemSize.Large,
                CommandHandler = new PaletteToggleVisibilityCommand(this)
            };

            // The settings command also receives this app instance.
            var ribbonButtonSettings = new RibbonButton
            {
                Text = Resources.Settings,
                ShowText = true,
                ShowImage = true,
                LargeImage = GetImage(Resources.gear_32x32.GetHbitmap()),
                Orientation = System.Windows.Controls.Orientation.Vertical,
                Size = RibbonItemSize.Large,
                CommandHandler = new ShowJalsaBexSettingsCommand(this)
            };

            var ribbonButtonHelp = new RibbonButton
            {
                Text = Resources.Help,
                ShowText = true,
                ShowImage = true,
                LargeImage = GetImage(Resources.help_32.GetHbitmap()),
                Orientation = System.Windows.Controls.Orientation.Vertical,
                Size = RibbonItemSize.Large,
                CommandHandler = new ShowJalsaBexHelpCommand()
            };

            var panelSource = new RibbonPanelSource
            {
                Title = Resources.JalsaBex
            };

            // The separator divides the open button from the settings and help buttons in the
            // panel.
            var buttons = new List<RibbonItem>
            {
                ribbonButtonOpenJalsaBex,
                new RibbonSeparator(),
                ribbonButtonSettings,
                ribbonButtonHelp,
            };

            panelSource.Items.AddRange(buttons);

            var ribbonPanel = new RibbonPanel
            {
                Source = panelSource
            };

            var panels = mainRibbonTab.Panels;
            panels.Add(ribbonPanel);
        }

        #region private methods

        private void CreatePalette()
        {
            // This guard makes a repeated call keep the existing palette instead of building a
            // second one.
            if (palette == null)
            {
                // Creates a palette and displays it.
                palette = new PaletteSet(Resources.JalsaBex, Resources.JalsaBexAddinCommand, Guid.Empty)
                {
                    Style = PaletteSetStyles.ShowAutoHideButton | PaletteSetStyles.ShowCloseButton | PaletteSetStyles.ShowPropertiesMenu
                };

                // The user control is resolved before its data context is set and before it is
                // added to the palette.
                userControl = IocContainer.Instance.Resolve<JalsaBexUserControl>();

                CreateJalsaBexUserControl();

                palette.AddVisual(Resources.JalsaBex, userControl);
                palette.Visible = true;
                // The minimum size and the starting size are both 450 by 500, and the palette
                // starts docked on the right and not rolled up.
                palette.MinimumSize = new Size(450, 500);

                palette.Size = new Size(450, 500);
                palette.Dock = DockSides.Right;
                palette.RolledUp = false;
            }
        }

        public void TogglePaletteVisibility()
        {
            if (palette != null)
            {
                palette.Visible = !palette.Visible;
            }
        }

        private void CreateJalsaBexUserControl()
        {
            // When the current thread's dispatcher denies access, the method re-enters itself
            // through Invoke and returns.
            if (!System.Windows.Threading.Dispatcher.CurrentDispatcher.CheckAccess())
            {
                System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(CreateJalsaBexUserControl);
                return;
            }

            // The palette content binds to the command manager's main window view model.
            userControl.DataContext = CommandManager.MainWindowViewModel;
        }

        private static BitmapSource GetImage(IntPtr bm)
        {
            // This converts the GDI bitmap handle from the resources into a WPF BitmapSource at
            // full size, with no palette, for use as a ribbon image.
            return Imaging.CreateBitmapSourceFromHBitmap(bm, IntPtr.Zero, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }

        #endregion private methods
    }
}
