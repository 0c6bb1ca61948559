/*
 * Sets up the add-in's Navisworks-specific startup on top of CommonBootstrapper. A single static
 * instance is created once, and its initialization hook installs the assembly resolver, hooks the
 * host's Idle and FileResolving events, registers Navisworks implementations in the Unity
 * container and finally resolves the OperationQueueManager singleton. After that, each Idle event
 * drains one queued operation. Missing references to the pushpin container file are marked handled
 * instead of prompting the user.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Autodesk.Navisworks.Api;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Commands;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Frames;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Overlays;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Scheduling;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Services;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Services.IfcPublishing;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Synchronizing;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Utils;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.ViewModels;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Publishing;
using PriraTix.JalsaBex.Addins.Common.Scheduler;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Addins.Common.ViewModels.Publishing;
using Unity;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks;

public class NavisworksBootstrapper : CommonBootstrapper
{
    /// <summary>
    /// Holds the only bootstrapper; the private constructor leaves InitializeIfNeeded as the sole
    /// way to create it.
    /// </summary>
    private static NavisworksBootstrapper instance;
    /// <summary>
    /// Resolved from the container at the end of PerformSpecificInitialization and read on every
    /// Idle event.
    /// </summary>
    private OperationQueueManager operationQueueManager;

    private NavisworksBootstrapper() : base(Assembly.GetExecutingAssembly())
    {
    }

    public static void InitializeIfNeeded()
    {
        if (instance != null)
        {
            return;
        }

        // The instance is assigned before Initialize runs, so any later call returns early even if
        // initialization threw.
        instance = new NavisworksBootstrapper();
        instance.Initialize();
    }

    protected override void PerformSpecificInitialization()
    {
        /* Attend to Navisworks-specific initialization */

        AssemblyResolver.Initialize(Assembly.GetExecutingAssembly());

        // The Idle handler dereferences operationQueueManager, which is only assigned at the end
        // of this method.
        global::Autodesk.Navisworks.Api.Application.Idle += this.Application_Idle;

        // Process Navisworks files replacing missing ones temporary files that have already been purged.
        // In our specific case this refers to this 'JalsaBex-Clash_Pin_Point.nwd' container that we use
        // to place pushpin markers.
        global::Autodesk.Navisworks.Api.Application.FileResolving += Application_FileResolving;

        // Registrations have to exist before the Resolve below, so the queue manager comes from
        // its singleton registration and is the same object other services receive.
        ConfigureSpecificIocRegistrations();

        // Resolving operation queue manager upon start.
        this.operationQueueManager = this.Container.Resolve<OperationQueueManager>();
    }

    private void ConfigureSpecificIocRegistrations()
    {
        // Window manager
        this.Container.RegisterSingleton<IWindowManager, NavisworksWindowManager>();
        this.Container.RegisterSingleton<IModelInformationProvider, NavisworksModelInformationProvider>();
        this.Container.RegisterSingleton<AddinReferenceBase, NavisworksAddinReference>();

        // Operation Queue
        this.Container.RegisterSingleton<OperationQueueManager>();

        // Command managers
        this.Container.RegisterSingleton<NavisworksCommandManager>();

        // Application commands
        
        this.Container.RegisterSingleton<IFrameOverlayRenderer, FrameOverlayRenderer>();
        this.Container.RegisterSingleton<IUserPointPickerService, UserPointPicker>();

        this.Container.RegisterSingleton<IIssueOverlayVisibility, IssueOverlayService>();
        this.Container.RegisterSingleton<ShowNewManualLocationBase, ShowNewManualLocationService>();

        // Clash Test service
        this.Container.RegisterSingleton<IClashTestService, ClashTestService>();
        this.Container.RegisterSingleton<IClashStatusSynchronizer, ClashStatusSynchronizer>();
        this.Container.RegisterSingleton<IClashStatusUpdater, ClashStatusUpdater>();
        this.Container.RegisterSingleton<IClashUnlinkedIssueScan, ClashUnlinkedIssueScan>();

        // Schedule jobs implementation
        this.Container.RegisterType<ScheduleJobManagerBase, NavisworksScheduleJobManager>();
        // RegisterType without a lifetime manager gives a new instance per resolve, unlike the
        // RegisterSingleton entries, so each view model resolution is fresh.
        this.Container.RegisterType<ViewsToIssuesViewModel, NavisworksViewsToIssuesViewModel>();
        this.Container.RegisterSingleton<ClashStatusSyncApplicationCommand>();

        // IFC publishing, from the Publish button and from the unattended scheduled publish
        this.Container.RegisterSingleton<IPublishInProgressTracker, PublishInProgressTracker>();
        this.Container.RegisterSingleton<IPublishIfcSourceModelsProvider, NavisworksIfcSourceModelsProvider>();
        this.Container.RegisterSingleton<IIfcConfigurationService, IConstructIfcConfigurationService>();
        this.Container.RegisterType<IIfcExportWrapper, IfcExportWrapper>();
        this.Container.RegisterType<IBatchPublisher, NavisworksBatchPublisher>();
        this.Container.RegisterType<PublishViewModelBase, NavisworksPublishViewModel>();
        this.Container.RegisterType<ISchedulePublisher, NavisworksSchedulePublisher>();

        this.ConfigureVisibleClashSpheresInstance();
    }

    private void ConfigureVisibleClashSpheresInstance()
    {
        var visibleClashSpheres = new VisibleClashSpheres();
        // The same object is registered under both interfaces, so code asking for either one
        // shares one set of clash sphere state.
        this.Container.RegisterInstance<IVisibleClashSpheres>(visibleClashSpheres);
        this.Container.RegisterInstance<INavisworksVisibleClashSphere>(visibleClashSpheres);
    }

    private void Application_Idle(object sender, EventArgs e)
    {
        // Runs one queued operation per Idle event, so work queued elsewhere is spread over host
        // idle cycles rather than executed at once.
        this.operationQueueManager.ExecuteNextOperation();
    }

    /// <summary>
    /// Validate if the missing file is the temp file storing the pushpin markers and handle the event accordingly.
    /// </summary>
    private static void Application_FileResolving(object sender, global::Autodesk.Navisworks.Api.FileResolvingEventArgs args)
    {
        // FileInfo can throw for a null or malformed reference; the catch leaves the event
        // unhandled, so Navisworks proceeds as if this handler did nothing.
        try
        {
            var missingFile = new FileInfo(args.FileReference);

            // Matches by substring of the file name, so any name containing the container name,
            // such as a prefixed copy, is also suppressed; other missing files reach Navisworks
            // unhandled.
            if (missingFile.Name.Contains("JalsaBex-Clash_Pin_Point.nwd"))
            {
                // Notify Navisworks not to show any dialog box since we are taking care of this issue programmatically
                args.Handled = true;
            }
        }
        catch (Exception)
        {
        }
    }
}
