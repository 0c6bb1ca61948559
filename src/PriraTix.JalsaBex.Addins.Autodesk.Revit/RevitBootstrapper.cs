using Autodesk.Revit.UI;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.Commands;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.Scheduling;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.Services;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.Services.IfcPublishing;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.Utils;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.ViewModels;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Scheduler;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels.Publishing;
using PriraTix.JalsaBex.Addins.Common.Views.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using Unity;
using Unity.Injection;
using Unity.Lifetime;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit
{
    /// <summary>
    /// Revit-specific bootstrapper that adds Revit registrations to the common container. The
    /// constructor is private, so instances come only from the static Initialize.
    /// </summary>
    public class RevitBootstrapper : CommonBootstrapper
    {
        private readonly UIApplication uiApplication;

        /// <summary>
        /// The executing assembly is passed to the base. A null UIApplication throws at once and
        /// nothing is registered.
        /// </summary>
        private RevitBootstrapper(UIApplication uiApplication)
            : base(Assembly.GetExecutingAssembly())
        {
            this.uiApplication = uiApplication ?? throw new ArgumentNullException(nameof(uiApplication));
        }

        public static void Initialize(UIApplication uiApplication)
        {
            RevitBootstrapper bootstrapper = new RevitBootstrapper(uiApplication);
            bootstrapper.Initialize();
        }

        protected override void PerformSpecificInitialization()
        {
            PerformSpecificIocRegistrations();

            LoadReferencedAssemblies();
        }

        private void PerformSpecificIocRegistrations()
        {
            this.Container.RegisterInstance(uiApplication);
            this.Container.RegisterSingleton<IWindowManager, RevitWindowManager>();
            this.Container.RegisterSingleton<IModelInformationProvider, RevitModelInformationProvider>();
            // The concrete type is also registered with container-controlled lifetime, so it can
            // be resolved directly as well as through AddinReferenceBase.
            this.Container.RegisterType<RevitAddinReference>(new ContainerControlledLifetimeManager());
            this.Container.RegisterSingleton<AddinReferenceBase, RevitAddinReference>();
            this.Container.RegisterSingleton<RevitCommandManager>();
            this.Container.RegisterSingleton<IUserPointPickerService, UserPointPicker>();
            this.Container.RegisterSingleton<ShowNewManualLocationBase, ShowNewManualLocationService>();

            // Per-resolve lifetime: one instance is shared within a single Resolve call's object
            // graph, and each new Resolve call creates a fresh one.
            this.Container.RegisterType<IPublishIfcSourceModelsProvider, RevitIfcSourceModelsProvider>(new PerResolveLifetimeManager());
            // Created once here at bootstrap, so every resolve returns this same handler object.
            this.Container.RegisterInstance(new ExternalEventHandler());
            this.Container.RegisterInstance<IVisibleClashSpheres>(CreatedClashSpheres.Instance);
            // These three have no lifetime manager, so every resolve creates a new instance.
            this.Container.RegisterType<ISchedulePublisher, RevitSchedulePublisher>();
            this.Container.RegisterType<ScheduleJobManagerBase, RevitScheduleJobManager>();
            this.Container.RegisterType<PublishViewModelBase, RevitPublishViewModel>();
        }

        /// <summary>
        /// This method is mainly for bootstrapping WPF resources during testing. Otherwise exceptions are thrown. In the RevitSmoke tests, the resources are not loaded somehow. 
        /// The references are collected from this assembly and from the common add-in assembly. Then the references are within here loaded into the current app domain.
        /// This is just a nice-to-have feature and better than having to adding references to every test analysis (and catch the exception).
        /// </summary>
        private static void LoadReferencedAssemblies()
        {
            // load resources for Telerik GridView
            // note: this not for purpose of having a usable GridView object, however it will cause exceptions in time. This will at least trigger loading of resources.
            new Telerik.Windows.Controls.RadGridView();

            List<AssemblyName> allReferences = Assembly.GetExecutingAssembly().GetReferencedAssemblies().ToList();
            allReferences.AddRange(typeof(JalsaBexUserControl).Assembly.GetReferencedAssemblies());
            // AssemblyName does not override Equals, so Distinct drops only identical objects. A
            // name referenced by both assemblies can be loaded twice.
            IEnumerable<AssemblyName> assemblyNamesToLoad = allReferences.Distinct();

            foreach (var assemblyReference in assemblyNamesToLoad)
            {
                // A failing load is swallowed so the remaining references still load and
                // initialization carries on.
                try
                {
                    Assembly.Load(assemblyReference.FullName);
                }
                catch (Exception)
                {
                    // nothing to do, maybe reference assembly. whatever can't handle here
                }
            }
        }
    }
}
