// Stand-in for AutoCAD's application, documents and editor (Autodesk.AutoCAD.ApplicationServices, EditorInput and GraphicsSystem, AcCoreMgd/AcMgd; not served here): plain in-memory documents a test creates and makes active.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.GraphicsSystem;

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        private static readonly Dictionary<string, object> SystemVariables =
            new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase) { ["CVPORT"] = (short)2 };

        public static event EventHandler Idle;

        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();

        /// <summary>The host's version; none outside a host.</summary>
        public static Version Version { get; set; }

        /// <summary>
        /// Only CVPORT is known here, fixed at 2 with no way to change it, and any other name
        /// throws; AutoCAD answers for each of its system variables.
        /// </summary>
        public static object GetSystemVariable(string name) =>
            SystemVariables.TryGetValue(name, out var value) ? value : throw new ArgumentException("eInvalidInput: " + name);

        /// <summary>What the host does when it has nothing else to do.</summary>
        public static void RaiseIdle() => Idle?.Invoke(null, EventArgs.Empty);
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public class DocumentCollection
    {
        public Document MdiActiveDocument { get; set; }
    }

    public class DocumentLock : IDisposable
    {
        public void Dispose()
        {
        }
    }

    public class Document
    {
        public Document(string name)
        {
            Name = name;
            Database = new Database();
            Editor = new Editor(this);
        }

        public string Name { get; }

        public Database Database { get; }

        public Editor Editor { get; }

        public Manager GraphicsManager { get; } = new Manager();

        /// <summary>The command strings sent to the command line, in order.</summary>
        public IList<string> SentCommands { get; } = new List<string>();

        /// <summary>
        /// Locks nothing, unlike AutoCAD, where the document stays locked until the returned lock
        /// is disposed.
        /// </summary>
        public DocumentLock LockDocument() => new DocumentLock();

        /// <summary>
        /// Only records the string and ignores the three flags; AutoCAD queues the string and runs
        /// it on the command line.
        /// </summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand) => SentCommands.Add(command);

        /// <summary>A blank image of the requested size (the stand-in draws nothing).</summary>
        public Bitmap CapturePreviewImage(uint width, uint height) => new Bitmap((int)width, (int)height);
    }
}

namespace Autodesk.AutoCAD.EditorInput
{
    using Autodesk.AutoCAD.ApplicationServices;

    public enum PromptStatus
    {
        Error = -5001,
        OK = 5100,
    }

    public class SelectionFilter
    {
        public SelectionFilter(TypedValue[] value)
        {
            Values = value;
        }

        internal TypedValue[] Values { get; }

        internal bool Matches(Entity entity) => Values.All(v => (DxfCode)v.TypeCode switch
        {
            DxfCode.LayerName => string.Equals(entity.Layer, (string)v.Value, StringComparison.OrdinalIgnoreCase),
            DxfCode.Invisibility => Convert.ToInt32(v.Value) == (entity.Visible ? 0 : 1),
            _ => throw new NotSupportedException("DXF code " + v.TypeCode),
        });
    }

    public class SelectionSet
    {
        private readonly ObjectId[] ids;

        internal SelectionSet(ObjectId[] ids)
        {
            this.ids = ids;
        }

        public ObjectId[] GetObjectIds() => (ObjectId[])ids.Clone();
    }

    public class PromptSelectionResult
    {
        internal PromptSelectionResult(ObjectId[] ids)
        {
            Status = ids.Length > 0 ? PromptStatus.OK : PromptStatus.Error;
            Value = ids.Length > 0 ? new SelectionSet(ids) : null;
        }

        public PromptStatus Status { get; }

        public SelectionSet Value { get; }
    }

    public class Editor
    {
        private readonly Document document;
        private ViewTableRecord currentView = new ViewTableRecord { Name = "*Active" };
        private ObjectId[] impliedSelection = new ObjectId[0];

        internal Editor(Document document)
        {
            this.document = document;
        }

        /// <summary>A copy of the active viewport's view.</summary>
        public ViewTableRecord GetCurrentView() => currentView.Clone();

        public void SetCurrentView(ViewTableRecord value) => currentView = value.Clone();

        public PromptSelectionResult SelectImplied() => new PromptSelectionResult(impliedSelection.Where(id => !id.IsErased).ToArray());

        public void SetImpliedSelection(ObjectId[] selectedObjects) => impliedSelection = (ObjectId[])selectedObjects.Clone();

        /// <summary>The model space's entities that pass the filter, on any layer.</summary>
        public PromptSelectionResult SelectAll(SelectionFilter filter)
        {
            var database = document.Database;
            using (var transaction = database.TransactionManager.StartTransaction())
            {
                var blockTable = (BlockTable)transaction.GetObject(database.BlockTableId, OpenMode.ForRead);
                var modelSpace = (BlockTableRecord)transaction.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                return new PromptSelectionResult(modelSpace.Cast<ObjectId>()
                    .Where(id => !id.IsErased && filter.Matches((Entity)transaction.GetObject(id, OpenMode.ForRead)))
                    .ToArray());
            }
        }

        /// <summary>
        /// Does nothing, unlike AutoCAD, which regenerates the drawing's display.
        /// </summary>
        public void Regen()
        {
        }
    }
}

namespace Autodesk.AutoCAD.GraphicsSystem
{
    public class View : IDisposable
    {
        public void Dispose()
        {
        }
    }

    /// <summary>The document's graphics: the 3D views of its viewports, by viewport number (none for 2D wireframe).</summary>
    public class Manager
    {
        public IDictionary<int, View> Views { get; } = new Dictionary<int, View>();

        public View GetCurrent3dAcGsView(int vportNum) => Views.TryGetValue(vportNum, out var view) ? view : null;
    }
}

namespace Autodesk.AutoCAD.Runtime
{
    using System.Globalization;

    public interface IExtensionApplication
    {
        void Initialize();

        void Terminate();
    }

    public enum DistanceUnitFormat
    {
        Current = -1,
    }

    /// <summary>
    /// DistanceToString always writes plain decimals and ignores the format, while AutoCAD follows
    /// the drawing's current unit settings for DistanceUnitFormat.Current.
    /// </summary>
    public static class Converter
    {
        /// <summary>The distance in decimal notation with <paramref name="precision"/> decimals.</summary>
        public static string DistanceToString(double value, DistanceUnitFormat format, int precision) =>
            value.ToString("F" + precision, CultureInfo.InvariantCulture);
    }
}
