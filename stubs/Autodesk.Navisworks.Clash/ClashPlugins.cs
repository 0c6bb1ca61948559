// Stand-in for the Clash Detective plug-in's GUI (not served here): the plug-ins Navisworks Manage registers for it, and its "select" tab view.
using Autodesk.Navisworks.Api.Plugins;

namespace Autodesk.Navisworks.Clash
{
    [Plugin("ClashDockPane", "Navisworks", DisplayName = "Clash Detective")]
    public class ClashDockPane : DockPanePlugin
    {
        public override System.Windows.Forms.Control CreateControlPane() => new System.Windows.Forms.Panel();
    }

    [Plugin("ClashWindowCommand", "Navisworks", DisplayName = "Clash Detective")]
    public class ClashWindowCommand : CommandHandlerPlugin
    {
        public override int ExecuteCommand(string name, params string[] parameters) => 0;
    }

    /// <summary>The "Select" tab of a clash test's details.</summary>
    public class SelectTab
    {
    }
}
