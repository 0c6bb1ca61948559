/*
 * Routes Navisworks ribbon button clicks to actions in a separately loaded dock pane plugin, and
 * works out on each CanExecuteCommand poll whether each button is visible and enabled. Most
 * actions reach the pane through GetPanePluginAndLoadItIfNeeded, which loads the plugin record on
 * first use, and then run commands on its MainWindowViewModel. Publish and clash status sync
 * instead resolve their commands from IocContainer. CanExecuteCommand creates the
 * JalsaBexToolbarManager on its first call, and each button it reports as visible asks that
 * manager to show the ribbon panel holding it. In automated or unattended sessions both entry
 * points refuse work: ExecuteCommand throws, and CanExecuteCommand disables the button.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Plugins;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Commands;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Overlays;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Utils;
using PriraTix.JalsaBex.Addins.Common;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Scheduler;
using PriraTix.JalsaBex.Addins.Common.Services;
using Unity;
using CommandAttribute = Autodesk.Navisworks.Api.Plugins.CommandAttribute;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks
{
    /// <summary>
    /// The command ids declared in these attributes are the strings that ExecuteCommand and
    /// CanExecuteCommand receive as name and match against the constants below.
    /// </summary>
    [Plugin("PriraTix.JalsaBexToolbar", "QUAVEZA")]
    [RibbonLayout("JalsaBexRibbon.xaml")]
    [RibbonTab("ID_JALSABEX_TAB", DisplayName = "Telrevex Konekt", LoadForCanExecute = true)]
    [Command("ID_BUTTON_JALSABEX", Icon = "BT_16x16.ico", LargeIcon = "BT_32x32.ico", CanToggle = false)]
    [Command("ID_BUTTON_PUBLISH", CanToggle = false, Icon = "publish_16x16.ico",LargeIcon = "publish_32x32.ico")]
    [Command("ID_BUTTON_CLASHES_TO_ISSUES", CanToggle = false)]
    [Command("ID_BUTTON_CLASHES_STATUS_SYNC", CanToggle = false)]
    [Command("ID_BUTTON_SHOW_HIDE_ALL_CLASHES", CanToggle = false)]
    [Command("ID_BUTTON_SHOW_HIDE_ALL_VIEWPOINTS", CanToggle = false)]
    [Command("ID_BUTTON_CREATE_SELECTION_BOX", CanToggle = false)]
    [Command("ID_BUTTON_SETTINGS", Icon = "Gear_16.ico",LargeIcon = "Gear_32.ico", CanToggle = false, CallCanExecute = CallCanExecute.Always)]
    [Command("ID_BUTTON_HELP", Icon = "Help_16.ico", LargeIcon = "Help_32.ico", CanToggle = false)]
    [Command("ID_BUTTON_AUTOMATED_TASKS", CanToggle = false, Icon = "clock_16x16.ico", LargeIcon = "clock_32x32.ico")]
    public class JalsaBexToolbarPlugin : CommandHandlerPlugin
    {
        /// <summary>
        /// Each constant must equal its Command attribute id exactly, or the switch cases below
        /// never match and the button falls through to the default handling.
        /// </summary>
        public const string JALSABEX_BUTTON_ID = "ID_BUTTON_JALSABEX";
        public const string SHOW_HIDE_ALL_CLASHES_BUTTON_ID = "ID_BUTTON_SHOW_HIDE_ALL_CLASHES";
        public const string SHOW_HIDE_ALL_VIEWPOINTS_BUTTON_ID = "ID_BUTTON_SHOW_HIDE_ALL_VIEWPOINTS";
        public const string CREATE_SELECTION_BOX_BUTTON_ID = "ID_BUTTON_CREATE_SELECTION_BOX";
        public const string PUBLISH_BUTTON_ID = "ID_BUTTON_PUBLISH";
        public const string AUTOMATED_TASKS_BUTTON_ID = "ID_BUTTON_AUTOMATED_TASKS";
        public const string SETTINGS_BUTTON_ID = "ID_BUTTON_SETTINGS";
        public const string CLASHES_TO_ISSUES_BUTTON_ID = "ID_BUTTON_CLASHES_TO_ISSUES";
        public const string CLASHES_STATUS_SYNC_BUTTON_ID = "ID_BUTTON_CLASHES_STATUS_SYNC";
        public const string HELP_BUTTON_ID = "ID_BUTTON_HELP";

        /// <summary>
        /// Created on the first CanExecuteCommand call and used by ToggleRibbonButtonVisibility,
        /// which is only reached after that creation.
        /// </summary>
        private JalsaBexToolbarManager toolbarHelper;


        /// <summary>
        /// Looked up once, when the class is initialised, by plugin id. If it is null, the type
        /// check in GetPluginAndLoadItIfNeeded fails and every pane lookup returns null.
        /// </summary>
        private static readonly PluginRecord jalsabexPluginRecord = Application.Plugins.FindPlugin("PriraTix.JalsaBexPlugin.QUAVEZA");
        /// <summary>
        /// Compared with Application.Version.RuntimeMajor: runtimes below 16 get the publish button
        /// hidden, so 15 hides it and 16 or above goes on to the later checks.
        /// </summary>
        private const int NAVISWORKS_RUNTIME_MAJOR_2019 = 16;

        /// <summary>
        /// Dispatches a ribbon button id to its action. An id with no case does nothing, and the
        /// method returns 0 for every id.
        /// </summary>
        public override int ExecuteCommand(string name, params string[] parameters)
        {
            // Throws instead of returning when Navisworks runs under automation, so no window or
            // pane action starts without an interactive session.
            if (Application.IsAutomated)
            {
                throw new InvalidOperationException("Invalid when running using Automation");
            }

            switch (name)
            {
                case JALSABEX_BUTTON_ID:
                    ToggleJalsaBexPaneVisibility();
                    break;

                case CLASHES_TO_ISSUES_BUTTON_ID:
                    OpenClashesToIssues();
                    break;

                case SHOW_HIDE_ALL_CLASHES_BUTTON_ID:
                    ToggleAllClashesVisibility();
                    break;
                    
                case SHOW_HIDE_ALL_VIEWPOINTS_BUTTON_ID:
                    ToggleAllViewsVisibility();
                    break;

                case CREATE_SELECTION_BOX_BUTTON_ID:
                    CreateSectionBoxAroundTheSelectedPinpoints();
                    break;

                case PUBLISH_BUTTON_ID:
                    OpenPublishWindow();
                    break;

                case HELP_BUTTON_ID:
                    OpenHelp();
                    break;

                case SETTINGS_BUTTON_ID:
                    OpenSettings();
                    break;

                case CLASHES_STATUS_SYNC_BUTTON_ID:
                    OpenClashSyncWindow();
                    break;
            }

            return 0;
        }

        /// <summary>
        /// Resolves the command from the container on each click and runs it with no parameter,
        /// without going through the pane plugin.
        /// </summary>
        private static void OpenClashSyncWindow()
        {
            var clashSyncCommand = IocContainer.Instance.Resolve<ClashStatusSyncApplicationCommand>();
            clashSyncCommand.Execute(null);
        }

        /// <summary>
        /// Same container-based pattern as clash sync. CanExecuteCommand checks this command's
        /// CanExecute before it enables the button.
        /// </summary>
        private static void OpenPublishWindow()
        {
            var openPublishWindowCommand = IocContainer.Instance.Resolve<OpenPublishWindowCommand>();
            openPublishWindowCommand.Execute(null);
        }

        /// <summary>
        /// Navisworks calls this to refresh button state. It starts from an enabled state,
        /// CommandState(true), and each case replaces it, so ids with no case, such as help and the
        /// pane toggle, stay enabled.
        /// </summary>
        public override CommandState CanExecuteCommand(string name)
        {
            // In unattended scheduled runs every button is disabled before the pane plugin is
            // touched, so these polls never trigger a plugin load.
            if (ScheduleJobManagerBase.IsUnattendedExecution())
            {
                return new CommandState(false);
            }

            // As a side effect this loads the pane plugin if it is enabled but not yet loaded. The
            // result can be null, which is why the chains below use null-conditional access.
            var panePlugin = GetPanePluginAndLoadItIfNeeded();

            if (toolbarHelper == null)
            {
                toolbarHelper = new JalsaBexToolbarManager();
            }

            var commandState = new CommandState(true);
            switch (name)
            {
                // Settings is always reported as visible, even with no pane; only its enabled
                // state follows whether OpenSettingsCommand exists and can execute.
                case SETTINGS_BUTTON_ID:
                    var settingsButtonCommand = panePlugin?.NaviswsorksCommandsManager?.MainWindowViewModel?.OpenSettingsCommand;
                    var isSettingsCommandAvailable = settingsButtonCommand != null &&
                                                     settingsButtonCommand.CanExecute(null);
                    commandState = ToggleRibbonButtonVisibility(JalsaBexRibbonPanelType.General, true,
                        isSettingsCommandAvailable, false);
                    break;
                // Here visibility follows availability and enabled is fixed at true, so an
                // unavailable command hides the button instead of greying it out.
                case CLASHES_TO_ISSUES_BUTTON_ID:
                    var clashToIssuesButtonCommand = panePlugin?.NaviswsorksCommandsManager?.MainWindowViewModel?.OpenClashesToIssuesCommand;
                    var isClashToIssuesCommandAvailable = clashToIssuesButtonCommand != null &&
                                                          clashToIssuesButtonCommand.CanExecute(null);
                    commandState = ToggleRibbonButtonVisibility(JalsaBexRibbonPanelType.Clashes, isClashToIssuesCommandAvailable, true, false);

                    break;
                // Same hide-when-unavailable rule, based only on the show command.
                // ToggleAllClashesVisibility also depends on the matching hide command.
                case SHOW_HIDE_ALL_CLASHES_BUTTON_ID:
                    var showAllClashesCommand = panePlugin?.NaviswsorksCommandsManager?.MainWindowViewModel?.ShowAllClashPinpointsCommand;
                    var isShowAllClashesCommandAvailable = showAllClashesCommand != null &&
                                                           showAllClashesCommand.CanExecute(null);
                    commandState = ToggleRibbonButtonVisibility(JalsaBexRibbonPanelType.View, isShowAllClashesCommandAvailable, true, false);
                    break;
                // Shares the View panel with the clashes toggle, so either button being visible is
                // enough to show that panel.
                case SHOW_HIDE_ALL_VIEWPOINTS_BUTTON_ID:
                    var showAllPointsCommand =
                        panePlugin?.NaviswsorksCommandsManager?.MainWindowViewModel?.ShowAllViewPinpointsCommand;
                    var isShowAllPointsCommandAvailable = showAllPointsCommand != null &&
                                                          showAllPointsCommand.CanExecute(null);
                    commandState = ToggleRibbonButtonVisibility(JalsaBexRibbonPanelType.View, isShowAllPointsCommandAvailable, true, false);
                    break;
                // Lives on the Selection panel and is visible only when the clipping-box command
                // exists and can execute.
                case CREATE_SELECTION_BOX_BUTTON_ID:
                    var createClippingBoxCommand = panePlugin?.NaviswsorksCommandsManager?.MainWindowViewModel?
                        .CreateClashPinpointsClippingBoxCommand;
                    var isCreateClippingBoxCommandAvailable = createClippingBoxCommand != null &&
                                                              createClippingBoxCommand.CanExecute(null);
                    commandState = ToggleRibbonButtonVisibility(JalsaBexRibbonPanelType.Selection,
                        isCreateClippingBoxCommandAvailable, true, false);
                    break;
                // The checks run in order: runtime version, then the ShowPublishNavisworks feature
                // flag, then whether the pane view model exists, then the command itself. The
                // first two hide the button, the third only disables it. For example, runtime
                // major 17 with the flag on and the pane loaded reaches the last branch and shows
                // the Model panel.
                case PUBLISH_BUTTON_ID:
                    var navisworksVersion = Application.Version.RuntimeMajor;
                    if (navisworksVersion < NAVISWORKS_RUNTIME_MAJOR_2019)
                    {
                        // publish is hidden for versions below 2019
                        commandState = new CommandState(false) { IsVisible = false };
                    }
                    else if(!IocContainer.Instance.Resolve<IFeatureFlagsCache>().IsFeatureEnabled("ShowPublishNavisworks"))
                    {
                        // publish is hidden unless the feature is enabled
                        commandState = new CommandState(false) { IsVisible = false };
                    }
                    else if (panePlugin?.NaviswsorksCommandsManager?.MainWindowViewModel == null)
                    {
                        // Disabled without setting IsVisible, unlike the two branches above that
                        // hide the button outright.
                        commandState = new CommandState(false);
                    }
                    else
                    {
                        // The publish command comes from the container, not from the view model,
                        // even though the view model's presence gates this branch.
                        var publishCommand = IocContainer.Instance.Resolve<OpenPublishWindowCommand>();
                        var isPublishCommandAvailable = publishCommand.CanExecute(null);

                        commandState = ToggleRibbonButtonVisibility(JalsaBexRibbonPanelType.Model, true, isPublishCommandAvailable, false);
                    }
                    break;
                // Visible and enabled both follow the same flag, so an unavailable sync command
                // hides the button.
                case CLASHES_STATUS_SYNC_BUTTON_ID:
                    var syncClashStatusButtonCommand = IocContainer.Instance.Resolve<ClashStatusSyncApplicationCommand>();
                    var isSyncClashStatusCommandAvailable = syncClashStatusButtonCommand != null &&
                                                            syncClashStatusButtonCommand.CanExecute(null);
                    commandState = ToggleRibbonButtonVisibility(JalsaBexRibbonPanelType.Clashes, isSyncClashStatusCommandAvailable, isSyncClashStatusCommandAvailable, false);
                    break;
            }

            return commandState;
        }


        /// <summary>
        /// Builds the CommandState from the three flags and, when the button is visible, asks the
        /// toolbar manager to show its panel. It only ever passes true, so it never asks for a
        /// panel to be hidden.
        /// </summary>
        private CommandState ToggleRibbonButtonVisibility(JalsaBexRibbonPanelType panelType, bool isVisible, bool isEnabled, bool isChecked)
        {
            CommandState commandState = new CommandState();
            commandState.IsVisible = isVisible;
            commandState.IsEnabled = isEnabled;
            commandState.IsChecked = isChecked;
            if (isVisible)
            {
                toolbarHelper.ToggleTabPanelVisibility(true, panelType);
            }

            return commandState;
        }

        /// <summary>
        /// Runs the pane's settings command. A pane plugin that cannot be loaded turns the click
        /// into a no-op.
        /// </summary>
        private void OpenSettings()
        {
            var panePlugin = GetPanePluginAndLoadItIfNeeded();

            panePlugin?.NaviswsorksCommandsManager.MainWindowViewModel.OpenSettingsCommand.Execute(null);
        }

        /// <summary>
        /// Runs the pane's clashes-to-issues command. Nothing happens when the pane plugin is
        /// unavailable.
        /// </summary>
        private static void OpenClashesToIssues()
        {
            var panePlugin = GetPanePluginAndLoadItIfNeeded();

            panePlugin?.NaviswsorksCommandsManager.MainWindowViewModel
                .OpenClashesToIssuesCommand.Execute(null);
        }


        /// <summary>
        /// Holding left Shift while clicking opens the diagnostics window for the running product
        /// instead of the help page. Right Shift is not checked.
        /// </summary>
        private static void OpenHelp()
        {
            var isShiftKeyPressed = Keyboard.IsKeyDown(Key.LeftShift);

            if (isShiftKeyPressed)
            {
                ShowDiagnostics(Application.Version.RuntimeProductName);
                return;
            }

            // Navigate to help page
            Process.Start(Resources.Url_Help);
        }

        /// <summary>
        /// Passes the runtime product name straight through to the diagnostics window.
        /// </summary>
        private static void ShowDiagnostics(string navisVersion)
        {
            DiagnosticsTools.ShowDiagnosticsWindow(navisVersion);
        }

        /// <summary>
        /// Flips the dock pane's Visible flag, loading the plugin first if needed. A missing or
        /// disabled plugin turns the click into a no-op.
        /// </summary>
        private static void ToggleJalsaBexPaneVisibility()
        {
            var panePlugin = GetPanePluginAndLoadItIfNeeded();

            if (panePlugin != null)
            {
                panePlugin.Visible = !panePlugin.Visible; // TOGGLE VISIBILITY
            }
        }
        
        /// <summary>
        /// Picks hide or show from OverlayRenderManager's AreClashesToggled state, so the button
        /// alternates: a toggled state of true runs hide, false runs show. Only the show command's
        /// CanExecute gates the action.
        /// </summary>
        private static void ToggleAllClashesVisibility()
        {
            var panePlugin = GetPanePluginAndLoadItIfNeeded();

            var showClashPinpointsCommand = panePlugin?.NaviswsorksCommandsManager?.MainWindowViewModel?
                .ShowAllClashPinpointsCommand;
            var hideClashPinpointsCommand = panePlugin?.NaviswsorksCommandsManager?.MainWindowViewModel?
                .HideAllClashPinpointsCommand;

            if (showClashPinpointsCommand != null && showClashPinpointsCommand.CanExecute(null))
            {
                if (OverlayRenderManager.Instance.AreClashesToggled)
                {
                    hideClashPinpointsCommand.Execute(null);
                }
                else
                {
                    showClashPinpointsCommand.Execute(null);
                }
            }
        }
        /// <summary>
        /// Same alternation for view pinpoints, driven by AreViewpointsToggled and gated by the
        /// show command's CanExecute.
        /// </summary>
        private static void ToggleAllViewsVisibility()
        {
            var panePlugin = GetPanePluginAndLoadItIfNeeded();

            var showAllViewPinpointsCommand = panePlugin?.NaviswsorksCommandsManager?.MainWindowViewModel?
                .ShowAllViewPinpointsCommand;
            var hideAllViewPinpointsCommand = panePlugin?.NaviswsorksCommandsManager?.MainWindowViewModel?
                .HideAllViewPinpointsCommand;

            if (showAllViewPinpointsCommand != null && showAllViewPinpointsCommand.CanExecute(null))
            {
                if (OverlayRenderManager.Instance.AreViewpointsToggled)
                {
                    hideAllViewPinpointsCommand.Execute(null);
                }
                else
                {
                    showAllViewPinpointsCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// Builds a clipping box around the selected clash pinpoints through ExecuteIfAvailable.
        /// Nothing runs when the pane or its command is missing.
        /// </summary>
        private static void CreateSectionBoxAroundTheSelectedPinpoints()
        {
            var panePlugin = GetPanePluginAndLoadItIfNeeded();

            var createClippingBoxCommand =
                panePlugin?.NaviswsorksCommandsManager?.MainWindowViewModel?.CreateClashPinpointsClippingBoxCommand;
            createClippingBoxCommand?.ExecuteIfAvailable(null);
        }

        
        /// <summary>
        /// Reports whether the dock pane is shown, and returns false when the plugin is absent or
        /// disabled. Calling it can load the plugin as a side effect.
        /// </summary>
        public static bool JalsaBexPaneVisible()
        {
            var panePlugin = GetPanePluginAndLoadItIfNeeded();

            var visibility = false;
            if (panePlugin != null)
            {
                visibility = panePlugin.Visible;
            }

            return visibility;
        }

        /// <summary>
        /// Returns the loaded plugin cast to JalsaBexPanePlugin. It returns null when no usable
        /// record exists or when the loaded instance is of another type.
        /// </summary>
        public static JalsaBexPanePlugin GetPanePluginAndLoadItIfNeeded()
        {
            var jalsabexPluginRecord = GetPluginAndLoadItIfNeeded();


            JalsaBexPanePlugin panePlugin = null;
            if (jalsabexPluginRecord != null)
            {
                panePlugin = jalsabexPluginRecord.LoadedPlugin as JalsaBexPanePlugin;
            }

            return panePlugin;

        }
        /// <summary>
        /// Loads only when the static record is a dock pane record and is enabled. A disabled or
        /// missing record gives null without any load attempt.
        /// </summary>
        private static PluginRecord GetPluginAndLoadItIfNeeded()
        {
            PluginRecord result = null;
            if (jalsabexPluginRecord is DockPanePluginRecord && jalsabexPluginRecord.IsEnabled)
            {
                // Loads only when nothing is loaded yet, so repeated ribbon polls reuse the
                // existing instance.
                if (jalsabexPluginRecord.LoadedPlugin == null)
                {
                    jalsabexPluginRecord.LoadPlugin();
                }

                result = jalsabexPluginRecord;
            }

            return result;
        }


    }
}
