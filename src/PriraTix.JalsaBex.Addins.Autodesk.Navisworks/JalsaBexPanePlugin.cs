/*
 * Hosts the add-in's WPF pane inside a Navisworks dock pane. The constructor and CreateControlPane
 * both do nothing in unattended runs. Otherwise CreateControlPane wires application-wide handlers:
 * unhandled-exception reporting, temp-file cleanup when the GUI closes, and reaction to
 * model-collection changes. It then resolves the view model and services from the IoC container,
 * starts the overlays and returns an ElementHost around the control. NotifyModelsCollectionChanged
 * keeps sphere state and model unique IDs in step with the active document's models.
 */
using Unity;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Plugins;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Commands;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Overlays;
using PriraTix.JalsaBex.Addins.Common.Scheduler;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.Views.Controls;
using System;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Utils;
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks
{
    [PluginAttribute("PriraTix.JalsaBexPlugin", "BIMO", DisplayName = "Telrevex Konekt")]
    [DockPanePlugin(450, 700, AutoScroll = true, FixedSize = false, MinimumHeight = 470, MinimumWidth = 450)]
    public class JalsaBexPanePlugin : DockPanePlugin
    {
        /// <summary>
        /// Resolved from the container on each access; the toolbar plugin reaches the main view
        /// model's commands through this property.
        /// </summary>
        public NavisworksCommandManager NaviswsorksCommandsManager
        {
            get { return IocContainer.Instance.Resolve<NavisworksCommandManager>(); }
        }

        private INavisworksVisibleClashSphere VisibleClashSphere
        {
            get { return IocContainer.Instance.Resolve<INavisworksVisibleClashSphere>(); }
        }

        public JalsaBexPanePlugin()
        {
            // In unattended runs the bootstrapper is not initialized, and CreateControlPane
            // returns null, so no pane is built.
            if (ScheduleJobManagerBase.IsUnattendedExecution())
            {
                return;
            }

            NavisworksBootstrapper.InitializeIfNeeded();
        }

        public override System.Windows.Forms.Control CreateControlPane()
        {
            if (ScheduleJobManagerBase.IsUnattendedExecution())
            {
                return null;
            }
            // Global unhandled exception listener
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            // When the Navisworks GUI is torn down, every temp marker file under the shared root
            // is deleted.
            global::Autodesk.Navisworks.Api.Application.GuiDestroying += delegate
            {
                ClashSphereCreator.CleanupAllTemporaryFiles();
            };

            // The subscription is made on the document that is active when the pane is created.
            global::Autodesk.Navisworks.Api.Application.ActiveDocument.Models.CollectionChanged += (sender, args) =>
            {
                NotifyModelsCollectionChanged();
            };

            // Runs once immediately so models already loaded get unique IDs before the view model
            // is resolved.
            NotifyModelsCollectionChanged();
            IocContainer.Instance.Resolve<NavisworksCommandManager>();
            var mainViewModel = IocContainer.Instance.Resolve<JalsaBexViewModel>();
            
            IocContainer.Instance.Resolve<IIssueOverlayVisibility>().Initialize(mainViewModel);
            OverlayRenderManager.Instance.Init(true, mainViewModel);
            
            var content = IocContainer.Instance.Resolve<JalsaBexUserControl>();
            content.DataContext = mainViewModel;

            var host = new ElementHost
            {
                AutoSize = true,
                Dock = DockStyle.Fill,
                Child = content
            };

            // Force it to create the Pane right away
            host.CreateControl();
            return host;
        }


        private void NotifyModelsCollectionChanged()
        {
            var document = global::Autodesk.Navisworks.Api.Application.ActiveDocument;


            // With no models left, all spheres are deleted.
            if (document.Models.Count == 0)
            {
                VisibleClashSphere?.DeleteAllSpheres();
            }
            else
            {
                try
                {
                    // Every descendant model gets a unique ID; an exception stops the loop for the
                    // remaining models but is not allowed to escape the event handler.
                    var allDescendants = NavisworksSearchEngine.FindAllDescendingModels(document);

                    // Ensure UIDs are initialized
                    foreach (var model in allDescendants)
                    {
                        NavisworksHelpers.GetOrCreateModelUniqueId(model);
                    }
                }
                catch (Exception)
                {
                    // Suppress all exceptions to prevent crash
                }
            }
        }
        /// <summary>
        /// ExceptionObject is passed through an "as" cast, so a thrown object that is not an
        /// Exception reaches the viewer as null; a failure to show the dialog is ignored.
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                new ExceptionViewer(Resources.Error_Unhandled, e.ExceptionObject as Exception).ShowDialog();
            }
            catch (Exception)
            {
                // Suppress all exceptions to prevent crash
            }
        }

        /// <summary>
        /// Removes the handler added in CreateControlPane, so a later pane creation does not attach
        /// a second one.
        /// </summary>
        protected override void OnUnloading()
        {
            AppDomain.CurrentDomain.UnhandledException -= CurrentDomain_UnhandledException;
            base.OnUnloading();
        }
    }
}
