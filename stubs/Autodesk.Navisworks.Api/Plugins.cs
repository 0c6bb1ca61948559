// Stand-in for the Navisworks API's plug-in model (not served here): plug-in bases, their attributes, and the records the host loads them through.
using System;

namespace Autodesk.Navisworks.Api.Plugins
{
    public abstract class Plugin
    {
        protected virtual void OnLoaded() { }

        /// <summary>
        /// Nothing here calls OnUnloading, so a loaded plug-in is never told it is unloading.
        /// Navisworks calls it before it unloads the plug-in.
        /// </summary>
        protected virtual void OnUnloading() { }

        internal void Load() => OnLoaded();
    }

    public class PluginRecord
    {
        private readonly Type type;

        internal PluginRecord(string id, Type type)
        {
            Id = id;
            this.type = type;
        }

        public string Id { get; }
        public bool IsEnabled { get; set; } = true;
        public Plugin LoadedPlugin { get; private set; }

        /// <summary>Creates the plug-in once and tells it it is loaded.</summary>
        public Plugin LoadPlugin()
        {
            if (LoadedPlugin == null)
            {
                LoadedPlugin = (Plugin)Activator.CreateInstance(type, true);
                LoadedPlugin.Load();
            }
            return LoadedPlugin;
        }
    }

    public class DockPanePluginRecord : PluginRecord
    {
        internal DockPanePluginRecord(string id, Type type) : base(id, type) { }
    }

    public abstract class AddInPlugin : Plugin
    {
        public abstract int Execute(params string[] parameters);
    }

    public abstract class CommandHandlerPlugin : Plugin
    {
        public abstract int ExecuteCommand(string name, params string[] parameters);

        public virtual CommandState CanExecuteCommand(string name) => new CommandState(true);
    }

    public class CommandState
    {
        public CommandState() : this(true) { }

        public CommandState(bool isEnabled) { IsEnabled = isEnabled; }

        public bool IsEnabled { get; set; }
        public bool IsVisible { get; set; } = true;
        public bool IsChecked { get; set; }
    }

    public abstract class DockPanePlugin : Plugin
    {
        /// <summary>
        /// Visible only stores the flag and shows or hides nothing, while in Navisworks setting it
        /// shows or hides the pane.
        /// </summary>
        public bool Visible { get; set; }

        public abstract System.Windows.Forms.Control CreateControlPane();
    }

    public abstract class RenderPlugin : Plugin
    {
        public virtual void Render(View view, Graphics graphics) { }

        public virtual void OverlayRender(View view, Graphics graphics) { }

        public virtual BoundingBox3D MakeRenderBoundingBox(View view) => null;
    }

    public abstract class ToolPlugin : Plugin
    {
        public virtual bool MouseDown(View view, KeyModifiers modifiers, ushort button, int x, int y, double timeOffset) => false;

        public virtual bool MouseMove(View view, KeyModifiers modifiers, int x, int y, double timeOffset) => false;

        public virtual bool KeyDown(View view, KeyModifiers modifier, ushort key, double timeOffset) => false;

        public virtual void OverlayRender(View view, Graphics graphics) { }
    }

    public abstract class InputPlugin : Plugin
    {
        public virtual bool MouseDown(View view, KeyModifiers modifiers, ushort button, int x, int y, double timeOffset) => false;

        public virtual bool MouseMove(View view, KeyModifiers modifiers, int x, int y, double timeOffset) => false;

        public virtual bool KeyUp(View view, KeyModifiers modifier, ushort key, double timeOffset) => false;

        public virtual bool ModifierKeyDown(View view, KeyModifiers modifier, double timeOffset) => false;

        public virtual bool ModifierKeyUp(View view, KeyModifiers modifier, double timeOffset) => false;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class PluginAttribute : Attribute
    {
        public PluginAttribute(string name, string developerId) { Name = name; DeveloperId = developerId; }

        public string Name { get; }
        public string DeveloperId { get; }
        public string DisplayName { get; set; }
    }

    public enum AddInLocation { None, AddIn, Export, Import, Help }

    [AttributeUsage(AttributeTargets.Class)]
    public class AddInPluginAttribute : Attribute
    {
        public AddInPluginAttribute(AddInLocation location) { Location = location; }

        public AddInLocation Location { get; }
    }

    public enum CallCanExecute { DocumentNotClear, Always }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class CommandAttribute : Attribute
    {
        public CommandAttribute(string name) { Name = name; }

        public string Name { get; }
        public string DisplayName { get; set; }
        public string Icon { get; set; }
        public string LargeIcon { get; set; }
        public bool CanToggle { get; set; }
        public CallCanExecute CallCanExecute { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class RibbonLayoutAttribute : Attribute
    {
        public RibbonLayoutAttribute(string resourceName) { ResourceName = resourceName; }

        public string ResourceName { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RibbonTabAttribute : Attribute
    {
        public RibbonTabAttribute(string name) { Name = name; }

        public string Name { get; }
        public string DisplayName { get; set; }
        public bool LoadForCanExecute { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class DockPanePluginAttribute : Attribute
    {
        public DockPanePluginAttribute(int preferredWidth, int preferredHeight) { PreferredWidth = preferredWidth; PreferredHeight = preferredHeight; }

        public int PreferredWidth { get; }
        public int PreferredHeight { get; }
        public bool AutoScroll { get; set; }
        public bool FixedSize { get; set; }
        public int MinimumHeight { get; set; }
        public int MinimumWidth { get; set; }
    }
}
