/*
 * Defines the add-in's ribbon tab commands for Navisworks. Navisworks calls CanExecuteCommand for
 * each button to get its visibility and enabled state, and calls ExecuteCommand when a button is
 * clicked. Both paths find the pane plugin through a static plugin record and load it on demand.
 * They then mostly delegate either to ICommand instances on the pane's main view model or to
 * commands resolved from the IoC container. CanExecuteCommand also creates the toolbar manager
 * lazily and, through ToggleRibbonButtonVisibility, shows the ribbon panel of any button that is
 * visible. Feature flags and the Navisworks runtime version hide the publish, automated-task and
 * unlinked-scan buttons.
 */
using Unity;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Plugins;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Commands;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Overlays;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Utils;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Scheduler;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels.Publishing;
using System;
using System.Diagnostics;
using System.Resources;
using System.Windows.Input;


namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks
{
    [Plugin("PriraTix.JalsaBexToolbar", "BIMO")]

    [RibbonLayout("JalsaBexRibbon.xaml")]

    [RibbonTab("ID_JALSABEX_TAB", DisplayName = "Telrevex Konekt", LoadForCanExecute = true)]
    [Command(JalsaBexToolbarPlugin.JALSABEX_BUTTON_ID, Icon = "BT_16x16.ico", LargeIcon = "BT_32x32.ico", CanToggle = false)]
    [Command(JalsaBexToolbarPlugin.PUBLISH_BUTTON_ID, CanToggle = false, Icon = "publish_16x16.ico", LargeIcon = "publish_32x32.ico")]
    [Command(JalsaBexToolbarPlugin.CLASHES_TO_ISSUES_BUTTON_ID, CanToggle = false)]
    [Command(JalsaBexToolbarPlugin.CLASHES_STATUS_SYNC_BUTTON_ID, CanToggle = false)]
    [Command(JalsaBexToolbarPlugin.ID_BUTTON_CLASHES_SCAN_UNLINKED_ISSUE, CanToggle = false)]
    [Command(JalsaBexToolbarPlugin.SHOW_HIDE_ALL_CLASHES_BUTTON_ID, CanToggle = false)]
    [Command(JalsaBexToolbarPlugin.SHOW_HIDE_ALL_VIEWPOINTS_BUTTON_ID, CanToggle = false)]
    [Command(JalsaBexToolbarPlugin.CREATE_SELECTION_BOX_BUTTON_ID, CanToggle = false)]
    [Command(JalsaBexToolbarPlugin.SETTINGS_BUTTON_ID, Icon = "Gear_16.ico", LargeIcon = "Gear_32.ico", CanToggle = false, CallCanExecute = CallCanExecute.Always)]
    [Command(JalsaBexToolbarPlugin.HELP_BUTTON_ID, Icon = "Help_16.ico", LargeIcon = "Help_32.ico", CanToggle = false)]
    [Command(JalsaBexToolbarPlugin.AUTOMATED_TASKS_BUTTON_ID, CanToggle = false, Icon = "clock_16x16.ico", LargeIcon = "clock_32x32.ico")]
    public class JalsaBexToolbarPlugin : CommandHandlerPlugin
    {
        /// <summary>
        /// These IDs are used both in the Command attributes above and in the switch cases below,
        /// so a renamed value changes both places together.
        /// </summary>
        public const string JALSABEX_BUTTON_ID = "ID_BUTTON_JALSABEX";
        public const string SHOW_HIDE_ALL_CLASHES_BUTTON_ID = "ID_BUTTON_SHOW_HIDE_ALL_CLASHES";
        public const string SHOW_HIDE_ALL_VIEWPOINTS_BUTTON_ID = "ID_BUTTON_SHOW_HIDE_ALL_VIEWPOINTS";
        public const string CREATE_SELECTION_BOX_BUTTON_ID = "ID_BUTTON_CREATE_SELECTION_BOX";
        public const string AUTOMATED_TASKS_BUTTON_ID = "ID_BUTTON_AUTOMATED_TASKS";
        public const string SETTINGS_BUTTON_ID = "ID_BUTTON_SETTINGS";
        public const string CLASHES_TO_ISSUES_BUTTON_ID = "ID_BUTTON_CLASHES_TO_ISSUES";
        public const string CLASHES_STATUS_SYNC_BUTTON_ID = "ID_BUTTON_CLASHES_STATUS_SYNC";
        public const string HELP_BUTTON_ID = "ID_BUTTON_HELP";
        public const string ID_BUTTON_CLASHES_SCAN_UNLINKED_ISSUE = "ID_BUTTON_CLASHES_SCAN_UNLINKED_ISSUE";
        public const string PUBLISH_BUTTON_ID = "ID_BUTTON_PUBLISH";
        /// <summary>
        /// Publish and automated-task buttons are hidden when Application.Version.RuntimeMajor is
        /// below this value.
        /// </summary>
        private const int NAVISWORKS_RUNTIME_MAJOR_2019 = 16;
        /// <summary>
        /// Created on the first CanExecuteCommand call; ToggleRibbonButtonVisibility uses it and is
        /// only called after that creation.
        /// </summary>
        private JalsaBexToolbarManager toolbarHelper;

        /// <summary>
        /// Feature-flag key that controls whether the unlinked-issue scan button appears.
        /// </summary>
        private const string UNLINKED_ISSUE_FLAG_KEY = "UnlinkedIssues";

        /// <summary>
        /// Looked up once at type initialization, using the pane plugin's plugin name joined to its
        /// developer ID. It can be null, and GetPluginAndLoadItIfNeeded's type check covers that
        /// case.
        /// </summary>
        private static readonly PluginRecord jalsabexPluginRecord = global::Autodesk.Navisworks.Api.Application.Plugins.FindPlugin("PriraTix.JalsaBexPlugin.BIMO");
        
        /// <summary>
        /// Throws when Navisworks runs under automation. Names not in the switch do nothing, and
        /// the method returns 0 in every other case.
        /// </summary>
        public override int ExecuteCommand(string name, params string[] parameters)
        {
            if (Application.IsAutomated) throw new InvalidOperationException("Invalid when running using Automation");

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
                case HELP_BUTTON_ID:
                    OpenHelp();
                    break;
                case SETTINGS_BUTTON_ID:
                    OpenSettings();
                    break;
                case CLASHES_STATUS_SYNC_BUTTON_ID:
                    OpenClashSyncWindow();
                    break;
                case PUBLISH_BUTTON_ID:
                    OpenPublishWindow();
                    break;
                case AUTOMATED_TASKS_BUTTON_ID:
                    OpenAutomatedTasks();
                    break;
                case ID_BUTTON_CLASHES_SCAN_UNLINKED_ISSUE:
                    // The scan needs the pane, so the pane is shown first and never hidden here.
                    ToggleJalsaBexPaneVisibilityIfNeeded();
                    OpenClashScanUnlinkedIssueWindow();
                    break;
            }
            return 0;
        }

 

        private static void OpenClashScanUnlinkedIssueWindow()
        {
            IocContainer.Instance.Resolve<ScanUnlinkedIssueApplicationCommand>().Execute(null);
        }

        private static void OpenPublishWindow()
        {
            IocContainer.Instance.Resolve<OpenPublishWindowCommand>().Execute(null);
        }

        private static void OpenAutomatedTasks()
        {
            var viewModel = IocContainer.Instance.Resolve<PublishViewModelBase>();
            // Child view models are initialized before Schedule is called on the parent.
            viewModel.InitializeChildren();
            viewModel.Schedule();
        }

        private static void OpenClashSyncWindow()
        {
            IocContainer.Instance.Resolve<ClashStatusSyncApplicationCommand>().Execute(null);
        }

        /// <summary>
        /// Runs whenever Navisworks refreshes button states. A side effect is that the pane plugin
        /// gets loaded. In unattended runs every button is disabled. IDs without a case below keep
        /// the default enabled state.
        /// </summary>
        public override CommandState CanExecuteCommand(string name)
        {
            if (ScheduleJobManagerBase.IsUnattendedExecution())
            {
                return new CommandState(false);
            }

            var panePlugin = GetPanePluginAndLoadItIfNeeded();

            if (toolbarHelper == null)
            {
                toolbarHelper = new JalsaBexToolbarManager();
            }

            ICommand commandInstance;
            CommandState tabButtonState = new CommandState(isEnabled: true);
            switch (name)
            {
                case SETTINGS_BUTTON_ID:
                    // Any missing link in the chain (pane not loaded, no manager, no view model)
                    // yields null, which counts as cannot open.
                    commandInstance = panePlugin?.NaviswsorksCommandsManager?.MainWindowViewModel?.OpenSettingsCommand;
                    bool canOpenSettings = commandInstance != null && commandInstance.CanExecute(null);

                    // The Settings button always stays visible and is only greyed out when its
                    // command cannot run.
                    tabButtonState = ToggleRibbonButtonVisibility(JalsaBexRibbonPanelType.General, true, canOpenSettings);
                    break;
                case CLASHES_TO_ISSUES_BUTTON_ID:
                    commandInstance = panePlugin?.NaviswsorksCommandsManager?.MainWindowViewModel?.OpenClashesToIssuesCommand;
                    bool canDo = commandInstance != null && commandInstance.CanExecute(null);

                    // Here the command result drives visibility rather than enabling. For example,
                    // when canDo is false the button is hidden but still flagged enabled, and the
                    // Clashes panel is left alone.
                    tabButtonState = ToggleRibbonButtonVisibility(JalsaBexRibbonPanelType.Clashes, canDo);
                    break;

                case SHOW_HIDE_ALL_CLASHES_BUTTON_ID:
                    commandInstance = panePlugin?.NaviswsorksCommandsManager?.MainWindowViewModel?.ShowAllClashPinpointsCommand;
                    bool canShowClashes = commandInstance != null && commandInstance.CanExecute(null);

                    tabButtonState = ToggleRibbonButtonVisibility(JalsaBexRibbonPanelType.View, canShowClashes);
                    break;
                case SHOW_HIDE_ALL_VIEWPOINTS_BUTTON_ID:
                    commandInstance = panePlugin?.NaviswsorksCommandsManager?.MainWindowViewModel?.ShowAllViewPinpointsCommand;
                    bool canShowViewpoints = commandInstance != null && commandInstance.CanExecute(null);

                    tabButtonState = ToggleRibbonButtonVisibility(JalsaBexRibbonPanelType.View, canShowViewpoints);
                    break;
                case CREATE_SELECTION_BOX_BUTTON_ID:
                    commandInstance = panePlugin?.NaviswsorksCommandsManager?.MainWindowViewModel?.CreateClashPinpointsClippingBoxCommand;
                    bool canCreateClippingBox = commandInstance != null && commandInstance.CanExecute(null);

                    tabButtonState = ToggleRibbonButtonVisibility(JalsaBexRibbonPanelType.Selection, canCreateClippingBox);
                    break;
                case PUBLISH_BUTTON_ID:
                case AUTOMATED_TASKS_BUTTON_ID:
                    // Three gates are checked in order: an old runtime or a disabled flag hides
                    // the button, and a missing view model only disables it.
                    if (Application.Version.RuntimeMajor < NAVISWORKS_RUNTIME_MAJOR_2019)
                    {
                        // publish is hidden for versions below 2019
                        tabButtonState = new CommandState(false) { IsVisible = false };
                    }
                    else if (!IocContainer.Instance.Resolve<IFeatureFlagsCache>().IsFeatureEnabled("ShowPublishNavisworks"))
                    {
                        // publish is hidden unless the feature is enabled
                        tabButtonState = new CommandState(false) { IsVisible = false };
                    }
                    else if (panePlugin?.NaviswsorksCommandsManager?.MainWindowViewModel == null)
                    {
                        tabButtonState = new CommandState(false);
                    }
                    else
                    {
                        // Publish and automated tasks share this check, and it uses the
                        // container's command rather than the view model's.
                        commandInstance = IocContainer.Instance.Resolve<OpenPublishWindowCommand>();
                        tabButtonState = ToggleRibbonButtonVisibility(JalsaBexRibbonPanelType.Model, true, commandInstance.CanExecute(null));
                    }
                    break;
                case CLASHES_STATUS_SYNC_BUTTON_ID:
                    commandInstance = IocContainer.Instance.Resolve<ClashStatusSyncApplicationCommand>();
                    bool canDoClashSync = commandInstance != null && commandInstance.CanExecute(null);

                    // Visibility and enabled state both follow the same CanExecute result.
                    tabButtonState = ToggleRibbonButtonVisibility(JalsaBexRibbonPanelType.Clashes, canDoClashSync, canDoClashSync);
                    break;
                case ID_BUTTON_CLASHES_SCAN_UNLINKED_ISSUE:
                    // Resolved before the flag check, but only used when the flag is on.
                    commandInstance = IocContainer.Instance.Resolve<ScanUnlinkedIssueApplicationCommand>();
                    if (!IocContainer.Instance.Resolve<IFeatureFlagsCache>().IsFeatureEnabled(UNLINKED_ISSUE_FLAG_KEY))
                    {
                        tabButtonState = new CommandState(false)
                        {
                            IsVisible = false
                        };
                    }
                    else
                    {
                        bool canScan = commandInstance != null && commandInstance.CanExecute(null);

                        tabButtonState = ToggleRibbonButtonVisibility(JalsaBexRibbonPanelType.Clashes, canScan, canScan);
                    }

                    break;
            }

            return tabButtonState;
        }

        /// <summary>
        /// Builds the state and, only for visible buttons, asks the manager to show the button's
        /// panel; a hidden button never hides a panel from here. Every caller leaves isChecked
        /// false.
        /// </summary>
        private CommandState ToggleRibbonButtonVisibility(JalsaBexRibbonPanelType panelType, bool isVisible, bool isEnabled = true, bool isChecked = false)
        {
            var commandState = new CommandState
            {
                IsVisible = isVisible,
                IsEnabled = isEnabled,
                IsChecked = isChecked
            };

            if (isVisible) toolbarHelper.ToggleTabPanelVisibility(true, panelType);

            return commandState;
        }

        private void OpenSettings()
        {
            var pane = GetPanePluginAndLoadItIfNeeded();

            // Loading the pane on demand lets Settings open even before the pane was first shown.
            pane?.NaviswsorksCommandsManager.MainWindowViewModel.OpenSettingsCommand.Execute(null);
        }

        private static void OpenClashesToIssues()
        {
            var jalsaBexPanePlugin = GetPanePluginAndLoadItIfNeeded();

            jalsaBexPanePlugin?.NaviswsorksCommandsManager.MainWindowViewModel.OpenClashesToIssuesCommand.Execute(null);
        }

        private static void OpenHelp()
        {
            // Holding the left Shift key while clicking Help opens the diagnostics window for the
            // running product instead of the help URL.
            if (Keyboard.IsKeyDown(Key.LeftShift))
            {
                ShowDiagnostics(Application.Version.RuntimeProductName);
            }
            else
            {
                // Open Help Center
                Process.Start(Resources.Url_Help);
            }
        }

        private static void ShowDiagnostics(string navisVersion)
        {
            DiagnosticsTools.ShowDiagnosticsWindow(navisVersion);
        }

        /// <summary>
        /// Only ever shows the pane, unlike ToggleJalsaBexPaneVisibility, which flips it either
        /// way.
        /// </summary>
        private static void ToggleJalsaBexPaneVisibilityIfNeeded()
        {
            JalsaBexPanePlugin plugin = GetPanePluginAndLoadItIfNeeded();
            if (plugin != null && plugin.Visible == false)
            {
                plugin.Visible = true;
            }
        }

        private static void ToggleJalsaBexPaneVisibility()
        {
            var jalsaBexPanePlugin = GetPanePluginAndLoadItIfNeeded();
            if (jalsaBexPanePlugin == null)
            {
                return;
            }
            // Flips the pane's visibility, so a first click shows a hidden pane and a second click
            // hides it.
            jalsaBexPanePlugin.Visible = !jalsaBexPanePlugin.Visible;
        }

        private static void ToggleAllClashesVisibility()
        {
            var jalsaBexPanePlugin = GetPanePluginAndLoadItIfNeeded();
            var showAllCommand = jalsaBexPanePlugin?.NaviswsorksCommandsManager?.MainWindowViewModel?.ShowAllClashPinpointsCommand;
            var hideAllCommand = jalsaBexPanePlugin?.NaviswsorksCommandsManager?.MainWindowViewModel?.HideAllClashPinpointsCommand;

            // Nothing happens unless the show command can run. The overlay manager's flag then
            // chooses between hiding and showing.
            if (showAllCommand != null && showAllCommand.CanExecute(null))
            {
                if (OverlayRenderManager.Instance.AreClashesToggled)
                {
                    hideAllCommand?.Execute(null);
                }
                else
                {
                    showAllCommand.Execute(null);
                }
            }
        }

        private static void ToggleAllViewsVisibility()
        {
            var jalsaBexPanePlugin = GetPanePluginAndLoadItIfNeeded();
            var showAllCommand = jalsaBexPanePlugin?.NaviswsorksCommandsManager?.MainWindowViewModel?.ShowAllViewPinpointsCommand;
            var hideAllCommand = jalsaBexPanePlugin?.NaviswsorksCommandsManager?.MainWindowViewModel?.HideAllViewPinpointsCommand;

            if (showAllCommand != null && showAllCommand.CanExecute(null))
            {
                // Uses the same show-or-hide decision as for clashes, but driven by the viewpoint
                // overlay flag.
                if (OverlayRenderManager.Instance.AreViewpointsToggled)
                {
                    hideAllCommand?.Execute(null);
                }
                else
                {
                    showAllCommand.Execute(null);
                } 
            }
        }

        private static void CreateSectionBoxAroundTheSelectedPinpoints()
        {
            var jalsaBexPanePlugin = GetPanePluginAndLoadItIfNeeded();
            var command = jalsaBexPanePlugin?.NaviswsorksCommandsManager?.MainWindowViewModel?.CreateClashPinpointsClippingBoxCommand;

            command?.ExecuteIfAvailable();
        }

        /// <summary>
        /// Reports false when the pane plugin cannot be found or loaded.
        /// </summary>
        public static bool JalsaBexPaneVisible()
        {
            var jalsaBexPanePlugin = GetPanePluginAndLoadItIfNeeded();
            var paneVisible = false;
            if (jalsaBexPanePlugin != null)
            {
                paneVisible = jalsaBexPanePlugin.Visible;
            }

            return paneVisible;
        }

        /// <summary>
        /// Returns null when the record is missing, is disabled, is not a dock pane record, or
        /// holds a plugin of another type.
        /// </summary>
        public static JalsaBexPanePlugin GetPanePluginAndLoadItIfNeeded()
        {
            var jalsaBexPluginRecord = GetPluginAndLoadItIfNeeded();

            JalsaBexPanePlugin result = null;
            if (jalsaBexPluginRecord != null)
            {
                result = jalsaBexPluginRecord.LoadedPlugin as JalsaBexPanePlugin;
            }

            return result;
        }

        private static PluginRecord GetPluginAndLoadItIfNeeded()
        {
            PluginRecord result = null;
            // The "is" check also rejects a null record from the static lookup.
            if (jalsabexPluginRecord is DockPanePluginRecord && jalsabexPluginRecord.IsEnabled)
            {
                if (jalsabexPluginRecord.LoadedPlugin == null)
                {
                    // Loading instantiates the plugin, which runs the pane constructor and its
                    // bootstrapper initialization.
                    jalsabexPluginRecord.LoadPlugin();
                }

                result = jalsabexPluginRecord;
            }
            return result;
        }
    }
}
