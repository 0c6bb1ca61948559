// Stand-in for the Revit UI API's applications, documents and views (Autodesk.Revit.UI, RevitAPIUI.dll; not served here): plain in-memory objects a test or the host stand-in fills.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.UI
{
    public enum Result
    {
        Failed = -1,
        Succeeded = 0,
        Cancelled = 1,
    }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);

        Result OnShutdown(UIControlledApplication application);
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalCommandAvailability
    {
        bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories);
    }

    public class ExternalCommandData
    {
        public UIApplication Application { get; set; }
    }

    /// <summary>The host's state shared by every UIApplication made over the same Revit application.</summary>
    internal class HostState
    {
        private static readonly Dictionary<Application, HostState> States = new Dictionary<Application, HostState>();

        public static HostState Of(Application application)
        {
            lock (States)
            {
                if (!States.TryGetValue(application, out var state))
                {
                    States[application] = state = new HostState();
                }

                return state;
            }
        }

        public UIDocument ActiveUIDocument { get; set; }

        public List<IExternalApplication> LoadedApplications { get; } = new List<IExternalApplication>();

        public Dictionary<Guid, DockablePane> Panes { get; } = new Dictionary<Guid, DockablePane>();

        public Func<ModelPath, Document> DocumentOpener { get; set; }
    }

    public class UIApplication
    {
        private readonly HostState state;

        public UIApplication(Application revitApp)
        {
            Application = revitApp;
            state = HostState.Of(revitApp);
        }

        public Application Application { get; }

        public UIDocument ActiveUIDocument
        {
            get => state.ActiveUIDocument;
            set => state.ActiveUIDocument = value;
        }

        public IList<IExternalApplication> LoadedApplications => state.LoadedApplications;

        /// <summary>How the host opens a model path (the test gives the documents it opens).</summary>
        public Func<ModelPath, Document> DocumentOpener
        {
            get => state.DocumentOpener;
            set => state.DocumentOpener = value;
        }

        public DockablePane GetDockablePane(DockablePaneId id)
        {
            if (!state.Panes.TryGetValue(id.Guid, out var pane))
            {
                throw new Exceptions.InvalidObjectException("The dockable pane is not registered.");
            }

            return pane;
        }

        internal void RegisterPane(DockablePaneId id, string title, IDockablePaneProvider provider) => state.Panes[id.Guid] = new DockablePane(id, title, provider);

        public UIDocument OpenAndActivateDocument(ModelPath modelPath, OpenOptions openOptions, bool detachAndPrompt)
        {
            // The open options and detachAndPrompt are ignored in this stub; the Revit API uses
            // them when opening the model.
            var document = DocumentOpener?.Invoke(modelPath) ?? throw new Exceptions.InvalidOperationException($"The model '{modelPath.UserVisiblePath}' cannot be opened.");
            if (!Application.Documents.Contains(document))
            {
                Application.Documents.Add(document);
            }

            document.Application = Application;
            return ActiveUIDocument = new UIDocument(document);
        }
    }

    public class UIControlledApplication
    {
        private readonly UIApplication uiApplication;

        public UIControlledApplication(Application application)
        {
            ControlledApplication = new ControlledApplication(application);
            uiApplication = new UIApplication(application);
        }

        public ControlledApplication ControlledApplication { get; }

        public List<string> RibbonTabs { get; } = new List<string>();

        public List<RibbonPanel> RibbonPanels { get; } = new List<RibbonPanel>();

        public event EventHandler<DialogBoxShowingEventArgs> DialogBoxShowing;

        /// <summary>
        /// A tab of an existing name is added again here; the Revit API throws an ArgumentException
        /// for a tab that already exists.
        /// </summary>
        public void CreateRibbonTab(string tabName) => RibbonTabs.Add(tabName);

        /// <summary>
        /// The tab name is not checked here, while the Revit API throws if the tab does not exist.
        /// </summary>
        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            var panel = new RibbonPanel(tabName, panelName);
            RibbonPanels.Add(panel);
            return panel;
        }

        public void RegisterDockablePane(DockablePaneId id, string title, IDockablePaneProvider provider) => uiApplication.RegisterPane(id, title, provider);

        /// <summary>Shows a dialog: the handlers may answer it; returns the answer, or the dialog's default.</summary>
        public int ShowDialog(DialogBoxShowingEventArgs args)
        {
            DialogBoxShowing?.Invoke(uiApplication, args);
            return args.OverriddenResult ?? args.DefaultResult;
        }
    }

    public class UIDocument
    {
        public UIDocument(Document document)
        {
            Document = document;
            Selection = new Selection.Selection(document);
        }

        public Document Document { get; }

        public Selection.Selection Selection { get; }

        public List<UIView> OpenUIViews { get; } = new List<UIView>();

        /// <summary>The active view; activating a view opens its UIView.</summary>
        public View ActiveView
        {
            get => Document.ActiveView;
            set
            {
                Document.ActiveView = value;
                if (OpenUIViews.All(v => v.ViewId != value.Id))
                {
                    OpenUIViews.Add(new UIView(this, value));
                }
            }
        }

        public View ActiveGraphicalView => ActiveView;

        public IList<UIView> GetOpenUIViews() => OpenUIViews.ToList();

        /// <summary>
        /// Refreshing does nothing in this stub, whereas the Revit API redraws the active view.
        /// </summary>
        public void RefreshActiveView()
        {
        }
    }

    /// <summary>An open view window: its zoom rectangle in model coordinates.</summary>
    public class UIView
    {
        private readonly UIDocument uiDocument;
        private XYZ corner1;
        private XYZ corner2;

        public UIView(UIDocument uiDocument, View view)
        {
            this.uiDocument = uiDocument;
            ViewId = view.Id;
            var outline = view.Outline;
            corner1 = new XYZ(outline.Min.U, outline.Min.V, 0);
            corner2 = new XYZ(outline.Max.U, outline.Max.V, 0);
        }

        public ElementId ViewId { get; }

        public IList<XYZ> GetZoomCorners() => new List<XYZ> { corner1, corner2 };

        public void ZoomAndCenterRectangle(XYZ viewCorner1, XYZ viewCorner2)
        {
            corner1 = viewCorner1;
            corner2 = viewCorner2;
        }

        /// <summary>
        /// ZoomToFit does nothing here, so GetZoomCorners keeps returning the old corners; in Revit
        /// the view zooms to fit its contents.
        /// </summary>
        public void ZoomToFit()
        {
        }

        public void Close() => uiDocument.OpenUIViews.Remove(this);
    }

    public enum UITheme
    {
        Light,
        Dark,
    }

    public static class UIThemeManager
    {
        public static UITheme CurrentTheme { get; set; }
    }

    public enum TaskDialogResult
    {
        None = 0,
        Ok = 1,
        Cancel = 2,
        Retry = 4,
        Yes = 6,
        No = 7,
        Close = 8,
        CommandLink1 = 1001,
        CommandLink2 = 1002,
        CommandLink3 = 1003,
        CommandLink4 = 1004,
    }
}

namespace Autodesk.Revit.UI.Events
{
    public class DialogBoxShowingEventArgs : EventArgs
    {
        private readonly ICollection<int> acceptedResults;

        public DialogBoxShowingEventArgs(string dialogId, bool cancellable, int defaultResult, ICollection<int> acceptedResults)
        {
            DialogId = dialogId;
            Cancellable = cancellable;
            DefaultResult = defaultResult;
            this.acceptedResults = acceptedResults;
        }

        public string DialogId { get; }

        public bool Cancellable { get; }

        public int DefaultResult { get; }

        public int? OverriddenResult { get; private set; }

        /// <summary>Answers the dialog; false when the dialog has no such button.</summary>
        public bool OverrideResult(int resultCode)
        {
            if (!acceptedResults.Contains(resultCode))
            {
                return false;
            }

            OverriddenResult = resultCode;
            return true;
        }
    }

    public class TaskDialogShowingEventArgs : DialogBoxShowingEventArgs
    {
        public TaskDialogShowingEventArgs(string dialogId, string message, bool cancellable, int defaultResult, ICollection<int> acceptedResults)
            : base(dialogId, cancellable, defaultResult, acceptedResults)
        {
            Message = message;
        }

        public string Message { get; }
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public enum ObjectSnapTypes
    {
        None = 0,
        Endpoints = 1,
        Midpoints = 2,
        Nearest = 4,
    }

    public class Selection
    {
        private readonly Document document;
        private List<ElementId> selected = new List<ElementId>();

        public Selection(Document document)
        {
            this.document = document;
        }

        /// <summary>The points the user will click, in order (a test queues them); none left means the user pressed Esc.</summary>
        public Queue<XYZ> PointsToPick { get; } = new Queue<XYZ>();

        public ICollection<ElementId> GetElementIds() => selected.ToList();

        public void SetElementIds(ICollection<ElementId> elementIds) => selected = elementIds.ToList();

        /// <summary>
        /// The snap settings and prompt are ignored in this stub; Revit shows the prompt and snaps
        /// the picked point.
        /// </summary>
        public XYZ PickPoint(ObjectSnapTypes snapSettings, string statusPrompt)
        {
            if (PointsToPick.Count == 0)
            {
                throw new Exceptions.OperationCanceledException("The user cancelled the pick.");
            }

            return PointsToPick.Dequeue();
        }
    }
}
