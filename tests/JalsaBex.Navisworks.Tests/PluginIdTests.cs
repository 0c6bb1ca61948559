using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Plugins;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Scheduling;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Utils;
using Xunit;

namespace JalsaBex.Navisworks.Tests
{
    /// <summary>
    /// The ids are the strings Navisworks resolves at run time, so a renamed plug-in id fails here.
    /// </summary>
    public class PluginIdTests
    {
        /// <summary>The ids the add-in and the publish scheduler look plug-ins up by reach the plug-ins Navisworks loads.</summary>
        [Fact]
        public void PluginIds_FindThePlugins()
        {
            // The toolbar's pane (JalsaBexToolbarPlugin only takes a dock pane record).
            Assert.IsType<DockPanePluginRecord>(Application.Plugins.FindPlugin("PriraTix.JalsaBexPlugin.BIMO"));
            // The publish scheduler's "-ExecuteAddInPlugin PriraTix.JalsaBexAutomatedPlugin.BIMO".
            Assert.IsType<AutomatedExecutionPlugin>(Application.Plugins.FindPlugin("PriraTix.JalsaBexAutomatedPlugin.BIMO").LoadPlugin());
            // UserPointPicker's tool.
            Assert.IsType<ItemPickerPlugin>(Application.Plugins.FindPlugin("PriraTix.ItemPickerPlugin.BIMO").LoadPlugin());
        }
    }
}
