// Stand-in for the Revit UI API's ribbon, dockable panes and external events (Autodesk.Revit.UI, RevitAPIUI.dll; not served here): plain objects; an external event runs its handler when the host idles.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Autodesk.Revit.UI
{
    public class RibbonPanel
    {
        public RibbonPanel(string tabName, string name)
        {
            TabName = tabName;
            Name = name;
        }

        public string TabName { get; }

        public string Name { get; }

        public List<RibbonItemData> Items { get; } = new List<RibbonItemData>();

        /// <summary>
        /// Adds any item, even one whose name the panel already holds, and returns a plain
        /// RibbonItem. Revit instead rejects a name already used in the panel and returns a
        /// PushButton for a PushButtonData, which callers cast.
        /// </summary>
        public RibbonItem AddItem(RibbonItemData itemData)
        {
            Items.Add(itemData);
            return new RibbonItem(itemData.Name);
        }
    }

    public class RibbonItem
    {
        internal RibbonItem(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public abstract class RibbonItemData
    {
        protected RibbonItemData(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public abstract class ButtonData : RibbonItemData
    {
        protected ButtonData(string name, string text)
            : base(name)
        {
            Text = text;
        }

        public string Text { get; }

        public ImageSource LargeImage { get; set; }
    }

    public class PushButtonData : ButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className)
            : base(name, text)
        {
            AssemblyName = assemblyName;
            ClassName = className;
        }

        public string AssemblyName { get; }

        public string ClassName { get; }

        public string AvailabilityClassName { get; set; }
    }

    public class DockablePaneId
    {
        public DockablePaneId(Guid value)
        {
            Guid = value;
        }

        public Guid Guid { get; }
    }

    public interface IDockablePaneProvider
    {
        void SetupDockablePane(DockablePaneProviderData data);
    }

    public enum DockPosition
    {
        Floating = 0,
        Left = 1,
        Right = 2,
        Top = 3,
        Bottom = 4,
        Tabbed = 5,
    }

    public class DockablePaneState
    {
        public DockPosition DockPosition { get; set; }

        public DockablePaneId TabBehind { get; set; }
    }

    public class DockablePaneProviderData
    {
        public FrameworkElement FrameworkElement { get; set; }

        public DockablePaneState InitialState { get; set; }

        public bool VisibleByDefault { get; set; }
    }

    /// <summary>A registered pane: shown or hidden; its provider is asked for its content when the host builds it.</summary>
    public class DockablePane
    {
        public DockablePane(DockablePaneId id)
            : this(id, null, null)
        {
        }

        internal DockablePane(DockablePaneId id, string title, IDockablePaneProvider provider)
        {
            Id = id;
            Title = title;
            Provider = provider;
        }

        public DockablePaneId Id { get; }

        public string Title { get; }

        public IDockablePaneProvider Provider { get; }

        public bool IsShown { get; private set; }

        public void Show() => IsShown = true;

        public void Hide() => IsShown = false;
    }

    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);

        string GetName();
    }

    public enum ExternalEventRequest
    {
        Accepted,
        Pending,
        Denied,
        TimedOut,
    }

    /// <summary>An event the host runs in its API context: Raise marks it pending; the host's idle loop (RunPending) runs it.</summary>
    public class ExternalEvent : IDisposable
    {
        private static readonly List<ExternalEvent> Events = new List<ExternalEvent>();
        private readonly IExternalEventHandler handler;

        private ExternalEvent(IExternalEventHandler handler)
        {
            this.handler = handler;
        }

        public bool IsPending { get; private set; }

        public static ExternalEvent Create(IExternalEventHandler handler)
        {
            var externalEvent = new ExternalEvent(handler);
            lock (Events)
            {
                Events.Add(externalEvent);
            }

            return externalEvent;
        }

        /// <summary>
        /// Always answers Accepted, even when the event is already pending, and nothing runs until
        /// RunPending is called. In Revit, a second raise before the handler has run answers
        /// Pending.
        /// </summary>
        public ExternalEventRequest Raise()
        {
            IsPending = true;
            return ExternalEventRequest.Accepted;
        }

        /// <summary>What the host does when idle: runs the handlers of the raised events.</summary>
        public static void RunPending(UIApplication app)
        {
            List<ExternalEvent> pending;
            lock (Events)
            {
                pending = Events.FindAll(e => e.IsPending);
            }

            foreach (var externalEvent in pending)
            {
                externalEvent.IsPending = false;
                externalEvent.handler.Execute(app);
            }
        }

        public void Dispose()
        {
            lock (Events)
            {
                Events.Remove(this);
            }
        }
    }
}

namespace Autodesk.Revit.UI.DockablePanes
{
    public static class BuiltInDockablePanes
    {
        public static DockablePaneId ProjectBrowser { get; } = new DockablePaneId(new Guid("b1e8c0f4-1ba0-4c9a-8aa8-1c1f7d0a5e11"));
    }
}
