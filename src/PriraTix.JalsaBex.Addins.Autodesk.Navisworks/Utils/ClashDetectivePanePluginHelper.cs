/*
 * When the Clash Detective dock pane plugin is loaded, this finds the Prism region
 * "TestDetailsRegion" and activates every SelectTab view in it; in any other case it does nothing.
 */
using System.Collections.Generic;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Plugins;
using Autodesk.Navisworks.Clash;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Utils
{
    internal static class ClashDetectivePanePluginHelper
    {
        public static void LoadPluginIfNeeded()
        {
            // FindPlugin's result or LoadedPlugin may be null; the null-conditional and the type
            // check below both send that case to the early return.
            var clashDetectivePlugin = Application.Plugins.FindPlugin("ClashDockPane.Navisworks")?.LoadedPlugin;
            
            if (clashDetectivePlugin is not ClashDockPane)
            {
                return;
            }

            var regionManager = ServiceLocator.Current.GetInstance<IRegionManager>();
            IRegion region = regionManager.Regions["TestDetailsRegion"];
            IEnumerable<object> activeViews = region.Views;

            // Every SelectTab view in the region is activated in turn, not only the first one
            // found.
            foreach (var view in activeViews)
            {
                if (view is SelectTab)
                {
                    region.Activate(view);
                }
            }
        }    
    }
}
