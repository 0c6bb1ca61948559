/*
 * Revit external application that starts the add-in. OnStartup installs the assembly resolver,
 * records whether this is an unattended scheduled run, registers the dockable pane in interactive
 * runs, and defers the rest to ApplicationInitialized. That handler bootstraps the IoC container
 * and resolves the command manager and external event handler. It then either queues an automated
 * publish or builds the ribbon and configures the pane. IFC exporter registration is attempted in
 * both modes.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.UI;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.Commands;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.IfcExport;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.RibbonsButtonsAndCommands;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.Utils;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.ViewModels;
using PriraTix.JalsaBex.Addins.Common;
using PriraTix.JalsaBex.Addins.Common.Providers;
using PriraTix.JalsaBex.Addins.Common.Scheduler;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Addins.Common.Views.Controls;
using Unity;
using IDialogService = PriraTix.JalsaBex.Addins.Common.Interfaces.IDialogService;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit;

[Transaction(TransactionMode.Manual)]
public class JalsaBexApp : IExternalApplication
{
    /// <summary>
    /// Stays null in unattended runs, because pane creation is skipped.
    /// </summary>
    private RibbonsButtonsAndCommands.JalsaBexDockablePane jalsaBexDockablePane;
    /// <summary>
    /// Null until ApplicationInitialized fires, which is why OnShutdown disposes it with a null
    /// check.
    /// </summary>
    private ExternalEventHandler externalEventHandler;
    private UIControlledApplication uiControlledApplication;
    private bool isUnattendedExecution;

    public static IUnityContainer IocContainer => Common.Services.IocContainer.Instance;

    public RevitCommandManager CommandManager { get; private set; }

    /// <summary>
    /// Read only in OnShutdown, to warn that a publish is unfinished.
    /// </summary>
    public bool IsPublishing { get; set; }

    public Result OnStartup(UIControlledApplication application)
    {
        // Must run first so later loads of the add-in's dependencies can be resolved from its
        // folder.
        AssemblyResolver.Initialize(Assembly.GetExecutingAssembly());
        this.uiControlledApplication = application;
        // Read before the pane is created, because CreateAndRegisterDockablePane checks it.
        this.isUnattendedExecution = ScheduleJobManagerBase.IsUnattendedExecution();
        this.CreateAndRegisterDockablePane(application);
        // The remaining setup waits until Revit has finished initializing.
        this.uiControlledApplication.ControlledApplication.ApplicationInitialized += this.ControlledApplicationInitialized;
        return Result.Succeeded;
    }

    private void ControlledApplicationInitialized(object sender, ApplicationInitializedEventArgs e)
    {
        var revitApp = (Application)sender;

        this.InitializeJalsaBexAddin(revitApp);
        RegisterIfcExporter();
    }

    private static void RegisterIfcExporter()
    {
        try
        {
            // The service is disposed at the end of the block; a null cast result, or any
            // exception, just skips registration so startup continues.
            using var service = ExternalServiceRegistry.GetService(ExternalServices.BuiltInExternalServices.IFCExporterService) as SingleServerService;
            if (service != null)
            {
                var ifcExporterWrapper = new IfcExporterWrapper();
                service.AddServer(ifcExporterWrapper);
            }
        }
        catch (Exception)
        {
        }
    }

    private void InitializeJalsaBexAddin(Application revitApp)
    {
        var uiApp = new UIApplication(revitApp);
        // The bootstrapper must run before the Resolve calls below, which depend on the shared
        // container.
        RevitBootstrapper.Initialize(uiApp);
        DocumentSavingHelper.Initialize(uiApp);

        this.CommandManager = IocContainer.Resolve<RevitCommandManager>();
        this.externalEventHandler = IocContainer.Resolve<ExternalEventHandler>();

        PublishSheetsViewModel.EnableModifySetupButton = true;

        if (this.isUnattendedExecution)
        {
            // The publish is queued to run later through the external event handler instead of
            // running now; the return skips all ribbon and pane setup.
            this.externalEventHandler.EnqueueOperation((_) => ExecuteScheduledPublishUnattended(this.uiControlledApplication));
            return;
        }

        this.InitializeInteractiveAddinUi(this.uiControlledApplication);
    }

    private static void ExecuteScheduledPublishUnattended(UIControlledApplication uiControlledApp)
    {
        var schedulerLogger = IocContainer.Resolve<SchedulerLogger>();

        // Only constructed here; the instance is not stored.
        _ = new RevitTaskDialogHandler(uiControlledApp, schedulerLogger, ScheduleJobManagerBase.GetCommonCommandLineOptions());

        var automatedPublishBootstrapper = IocContainer.Resolve<AutomatedPublishBootstrapper>();
        automatedPublishBootstrapper.StartAutomatedPublish();
    }

    private void InitializeInteractiveAddinUi(UIControlledApplication uiControlledApp)
    {
        CreateJalsaBexRibbonTab(uiControlledApp);
        CreateLogInRibbon(uiControlledApp);
        CreateModelRibbon(uiControlledApp);
        CreateManageRibbon(uiControlledApp);
        CreateGeneralRibbon(uiControlledApp);

        // Unhandled-exception dialogs are wired only in interactive runs, so unattended runs show
        // no error window.
        AppDomain.CurrentDomain.UnhandledException += this.CurrentDomain_UnhandledException;

        this.ConfigureDockablePane();
    }

    public Result OnShutdown(UIControlledApplication application)
    {
        // The warning is shown only interactively, since unattended runs must not block on a modal
        // dialog.
        if (this.IsPublishing && !this.isUnattendedExecution)
        {
            var dialog = IocContainer.Resolve<IDialogService>();
            dialog.ShowModalMessage(new ShowMessageEventArgs(Resources.PublishNotFinishedOnShutdown, Common.Properties.Resources.PublishWindow_Title));
        }

        this.externalEventHandler?.Dispose();
        return Result.Succeeded;
    }

    private void CreateAndRegisterDockablePane(UIControlledApplication uiControlledApp)
    {
        if (this.isUnattendedExecution)
        {
            return;
        }

        // Uses the same GUID that Constants shares, so the pane can be found by that id elsewhere.
        var dockablePaneId = new DockablePaneId(Constants.DockablePanelGuid);
        this.jalsaBexDockablePane = new JalsaBexDockablePane(dockablePaneId, uiControlledApp);
        // Registered during OnStartup rather than in the initialized handler, because Revit
        // accepts dockable pane registration only at startup.
        this.uiControlledApplication.RegisterDockablePane(dockablePaneId, Common.Properties.Resources.Title_JalsaBex, this.jalsaBexDockablePane);
    }

    private void ConfigureDockablePane()
    {
        if (!System.Windows.Threading.Dispatcher.CurrentDispatcher.CheckAccess())
        {
            System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(this.ConfigureDockablePane);
            return;
        }

        // Needs the external event handler, so it must run after InitializeJalsaBexAddin has
        // resolved it.
        this.jalsaBexDockablePane.Configure(IocContainer.Resolve<JalsaBexUserControl>(), IocContainer.Resolve<JalsaBexViewModel>(), this.externalEventHandler);
    }

    private static void CreateJalsaBexRibbonTab(UIControlledApplication uiControlledApp)
    {
        // The tab must exist before the panel methods add panels under this same title.
        uiControlledApp.CreateRibbonTab(Common.Properties.Resources.Title_JalsaBex);
    }

    private static void CreateLogInRibbon(UIControlledApplication uiControlledApp)
    {
        var jalsaBexPanel = uiControlledApp.CreateRibbonPanel(Common.Properties.Resources.Title_JalsaBex, Common.Properties.Resources.Title_Open);
        CreateLoginRibbonCommands(jalsaBexPanel);
    }

    private static void CreateGeneralRibbon(UIControlledApplication uiControlledApp)
    {
        var jalsaBexPanel = uiControlledApp.CreateRibbonPanel(Common.Properties.Resources.Title_JalsaBex, Common.Properties.Resources.Title_General);
        CreateGeneralRibbonCommands(jalsaBexPanel);
    }

    private static void CreateModelRibbon(UIControlledApplication uiControlledApp)
    {
        var jalsaBexPanel = uiControlledApp.CreateRibbonPanel(Common.Properties.Resources.Title_JalsaBex, Common.Properties.Resources.Title_Model);
        CreateModelRibbonCommands(jalsaBexPanel);
    }

    private static void CreateManageRibbon(UIControlledApplication uiControlledApp)
    {
        var jalsaBexPanel = uiControlledApp.CreateRibbonPanel(Common.Properties.Resources.Title_JalsaBex, Common.Properties.Resources.Title_Manage);
        CreateManageRibbonCommands(jalsaBexPanel);
    }

    private static void CreateLoginRibbonCommands(RibbonPanel jalsaBexPanel)
    {
        var thisAssemblyPath = Assembly.GetExecutingAssembly().Location;
        var largeImage = GetImage(Resources.BIM_1_32x32.GetHbitmap());

        // In the dark theme the white icon variant replaces the default one.
        if (UIThemeManager.CurrentTheme == UITheme.Dark)
        {
            largeImage = GetImage(Resources.BIM_1_White_32x32.GetHbitmap());
        }

        // Revit creates the command class by reflection from this assembly path and full type
        // name. The availability class decides when the button is enabled.
        var openJalsaBexButtonData = new PushButtonData("ShowJalsaBexWindow", Resources.RibbonPanel_Button_OpenJalsaBex, thisAssemblyPath, typeof(ShowJalsaBexDockPanel).FullName)
        {
            LargeImage = largeImage, AvailabilityClassName = typeof(OpenJalsaBexAvailability).FullName
        };

        jalsaBexPanel.AddItem(openJalsaBexButtonData);
    }

    private static void CreateGeneralRibbonCommands(RibbonPanel jalsaBexPanel)
    {
        var thisAssemblyPath = Assembly.GetExecutingAssembly().Location;

        var jalsaBexButtonData = new PushButtonData("ShowJalsaBexSettings", Common.Properties.Resources.Settings, thisAssemblyPath, typeof(ShowJalsaBexSettings).FullName)
        {
            LargeImage = GetImage(Resources.gear_32x32.GetHbitmap()), AvailabilityClassName = typeof(ShowJalsaBexSettingsAvailability).FullName
        };

        jalsaBexPanel.AddItem(jalsaBexButtonData);

        var jalsaBexHelpButtonData = new PushButtonData("ShowJalsaBexHelp", Resources.RibbonPanel_Button_Help, thisAssemblyPath, typeof(ShowJalsaBexHelp).FullName)
        {
            LargeImage = GetImage(Resources.help_32.GetHbitmap())
        };

        jalsaBexPanel.AddItem(jalsaBexHelpButtonData);
    }

    private static void CreateModelRibbonCommands(RibbonPanel jalsaBexPanel)
    {
        var thisAssemblyPath = Assembly.GetExecutingAssembly().Location;

        var publishButtonData = new PushButtonData("ShowPublish", Resources.RibbonPanel_Button_Publish, thisAssemblyPath, typeof(RibbonsButtonsAndCommands.ShowPublish).FullName)
        {
            LargeImage = GetImage(Resources.publish_32x32.GetHbitmap()), AvailabilityClassName = typeof(ShowPublishAvailability).FullName
        };

        jalsaBexPanel.AddItem(publishButtonData);
    }

    private static void CreateManageRibbonCommands(RibbonPanel jalsaBexPanel)
    {
        var thisAssemblyPath = Assembly.GetExecutingAssembly().Location;

        // The automated task button reuses the publish availability class, so both buttons are
        // enabled under the same conditions.
        var publishButtonData = new PushButtonData("ShowAutomatedTask", Resources.RibbonPanel_Button_AutomatedTask, thisAssemblyPath, typeof(RibbonsButtonsAndCommands.ShowAutomatedTask).FullName)
        {
            LargeImage = GetImage(Resources.clock_32x32.GetHbitmap()), AvailabilityClassName = typeof(ShowPublishAvailability).FullName
        };

        jalsaBexPanel.AddItem(publishButtonData);
    }

    private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        // If the thrown object is not an Exception, the viewer receives null.
        new ExceptionViewer(Resources.Error_Unexpected, e.ExceptionObject as Exception).ShowDialog();
    }

    /// <summary>
    /// Turns a GDI bitmap handle from a resource image into the WPF BitmapSource that ribbon
    /// buttons expect.
    /// </summary>
    private static System.Windows.Media.Imaging.BitmapSource GetImage(nint bm)
    {
        return System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(bm, IntPtr.Zero, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
    }
}
