// Stand-in for the Navisworks API's application and document (not served here): one in-memory document with its models, selection, viewpoints, grids, tool and clash tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Navisworks.Api.ApplicationParts;
using Autodesk.Navisworks.Api.Clash;
using Autodesk.Navisworks.Api.DocumentParts;

namespace Autodesk.Navisworks.Api
{
    /// <summary>The running host. A test sets the document, the version and whether the run is unattended.</summary>
    public static class Application
    {
        private static int bitmapCount;

        public static Document ActiveDocument { get; set; }

        public static Document MainDocument => ActiveDocument;

        public static bool IsAutomated { get; set; }

        public static ApplicationPlugins Plugins { get; } = new ApplicationPlugins();

        public static ApplicationGui Gui { get; } = new ApplicationGui();

        public static ApplicationVersion Version { get; } = new ApplicationVersion();

        public static event EventHandler Idle;

        public static event EventHandler GuiDestroying;

        public static event EventHandler<FileResolvingEventArgs> FileResolving;

        /// <summary>
        /// Keeps nothing of the bitmap and only counts the calls, so the first call gives 1, the
        /// next 2, and so on.
        /// </summary>
        public static int RegisterBitmap(System.Drawing.Bitmap bitmap) => ++bitmapCount;

        /// <summary>The host's idle loop turns once.</summary>
        public static void RaiseIdle() => Idle?.Invoke(null, EventArgs.Empty);

        internal static bool ResolveFile(string fileReference)
        {
            var args = new FileResolvingEventArgs { FileReference = fileReference };
            FileResolving?.Invoke(null, args);
            return args.Handled;
        }
    }

    public class FileResolvingEventArgs : EventArgs
    {
        public string FileReference { get; set; }
        public bool Handled { get; set; }
    }

    public class TransactionEventArgs : EventArgs
    {
        public string Name { get; set; }
    }

    public class Document : NativeHandle
    {
        public Document()
        {
            Models = new DocumentModels(this);
            CurrentSelection = new DocumentCurrentSelection();
            SavedViewpoints = new DocumentSavedViewpoints(this);
            ActiveView = new View(this);
        }

        public string Title { get; set; }
        public string FileName { get; set; }
        public Units Units { get; set; } = Units.Meters;
        public DocumentModels Models { get; }
        public DocumentCurrentSelection CurrentSelection { get; }
        public DocumentCurrentViewpoint CurrentViewpoint { get; } = new DocumentCurrentViewpoint();
        public DocumentSavedViewpoints SavedViewpoints { get; }
        public DocumentGrids Grids { get; } = new DocumentGrids();
        public DocumentTool Tool { get; } = new DocumentTool();
        public IDocumentClash Clash { get; } = new DocumentClash();
        public View ActiveView { get; }

        public event EventHandler<TransactionEventArgs> TransactionBeginning;

        public event EventHandler<TransactionEventArgs> TransactionEnded;

        /// <summary>Opens a file (a model file on disk) as the document's only model.</summary>
        public bool OpenFile(string fileName)
        {
            // Unlike AppendFile, a missing file is never offered to the FileResolving handlers.
            if (!File.Exists(fileName))
                throw new FileNotFoundException("The file to open does not exist.", fileName);
            Models.Clear();
            FileName = fileName;
            Title = Path.GetFileName(fileName);
            AppendFile(fileName);
            return true;
        }

        /// <summary>Appends a file as a model whose root item is named after it.</summary>
        public void AppendFile(string fileName)
        {
            if (!File.Exists(fileName) && !Application.ResolveFile(fileName))
                throw new FileNotFoundException("The file to append does not exist.", fileName);
            // The file's contents are never read: the model is a single root item with no geometry
            // or children, unlike Navisworks, which loads the model's items.
            Models.Add(new Model(new ModelItem { DisplayName = Path.GetFileName(fileName) }, fileName, fileName));
        }

        public BoundingBox3D GetBoundingBox(bool ignoreHidden) => Models
            .SelectMany(m => new[] { m.RootItem }.Concat(m.RootItem.Descendants))
            .Where(i => !ignoreHidden || !i.AncestorsAndSelf.Any(a => a.IsHidden))
            .Aggregate(new BoundingBox3D(), (box, i) => box.Extend(i.Geometry));

        internal void OnTransaction(string name, bool ended) =>
            (ended ? TransactionEnded : TransactionBeginning)?.Invoke(this, new TransactionEventArgs { Name = name });
    }

    public class Transaction : IDisposable
    {
        private readonly Document document;
        private readonly string name;

        public Transaction(Document document, string name)
        {
            this.document = document;
            this.name = name;
            document.OnTransaction(name, false);
        }

        public bool IsCommitted { get; private set; }

        public void Commit()
        {
            IsCommitted = true;
            document.OnTransaction(name, true);
        }

        /// <summary>
        /// Does nothing, so changes made inside stay even when Commit was never called, unlike
        /// Navisworks, which rolls back a transaction disposed uncommitted.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public enum Tool { None, Select, SelectBox, RedlineFreehand, NavigateWalk, NavigateOrbit, CustomToolPlugin }

    public class GridLine
    {
        public string DisplayName { get; set; }
    }

    public class GridLevel
    {
        public string DisplayName { get; set; }
    }

    public class GridIntersection
    {
        public GridLine Line1 { get; set; }
        public GridLine Line2 { get; set; }
        public Point3D Position { get; set; }
    }

    public class GridSystem
    {
        public List<GridIntersection> Intersections { get; } = new List<GridIntersection>();

        public GridLevel LockedLevel { get; set; }

        public GridIntersection ClosestIntersection(Point3D p) =>
            Intersections.OrderBy(i => (i.Position - p).Length).FirstOrDefault();
    }
}

namespace Autodesk.Navisworks.Api.ApplicationParts
{
    using Autodesk.Navisworks.Api.Plugins;

    public class ApplicationGui
    {
        public System.Windows.Forms.IWin32Window MainWindow { get; set; }
    }

    public class ApplicationVersion
    {
        /// <summary>
        /// Fixed values a test may overwrite; Navisworks reports the running host.
        /// </summary>
        public string Runtime { get; set; } = "Navisworks Manage";
        public string RuntimeProductName { get; set; } = "Autodesk Navisworks Manage 2024";
        public int RuntimeMajor { get; set; } = 21;
        public int RuntimeMinor { get; set; }
    }

    /// <summary>The plug-ins of the loaded assemblies, found by their id (<c>Name.DeveloperId</c>).</summary>
    public class ApplicationPlugins
    {
        private readonly Dictionary<string, PluginRecord> records = new Dictionary<string, PluginRecord>();

        public PluginRecord FindPlugin(string pluginId)
        {
            lock (records)
            {
                if (records.TryGetValue(pluginId, out var record))
                    return record;

                // Searches the loaded assemblies on each lookup of an id not yet found, and caches
                // only ids that were found.
                var type = AppDomain.CurrentDomain.GetAssemblies()
                    .SelectMany(a => { try { return a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                    .FirstOrDefault(t => IsPlugin(t) && t.GetCustomAttributes(typeof(PluginAttribute), false)
                        .Cast<PluginAttribute>().Any(p => p.Name + "." + p.DeveloperId == pluginId));
                if (type == null)
                    return null;

                record = typeof(DockPanePlugin).IsAssignableFrom(type) ? new DockPanePluginRecord(pluginId, type) : new PluginRecord(pluginId, type);
                records[pluginId] = record;
                return record;
            }
        }

        /// <summary>A type that cannot be loaded (a dependency missing) is no plug-in Navisworks could load.</summary>
        private static bool IsPlugin(Type type)
        {
            try { return typeof(Plugin).IsAssignableFrom(type); }
            catch (TypeLoadException) { return false; }
        }
    }
}

namespace Autodesk.Navisworks.Api.DocumentParts
{
    public interface IDocumentClash
    {
    }

    public class DocumentModels : IEnumerable<Model>
    {
        private readonly List<Model> models = new List<Model>();
        private readonly Document document;

        internal DocumentModels(Document document) { this.document = document; }

        public int Count => models.Count;

        public ModelItemEnumerableCollection RootItems => new ModelItemEnumerableCollection(models.Select(m => m.RootItem).ToList());

        public event EventHandler CollectionChanged;

        public void Add(Model model)
        {
            models.Add(model);
            CollectionChanged?.Invoke(this, EventArgs.Empty);
        }

        internal void Remove(Model model)
        {
            models.Remove(model);
            model.Dispose();
            CollectionChanged?.Invoke(this, EventArgs.Empty);
        }

        internal void Clear()
        {
            foreach (var model in models.ToList())
                Remove(model);
        }

        public void ResetAllHidden()
        {
            foreach (var item in models.SelectMany(m => new[] { m.RootItem }.Concat(m.RootItem.Descendants)))
                item.IsHidden = false;
        }

        public void SetHidden(IEnumerable<ModelItem> items, bool hidden)
        {
            foreach (var item in items)
                item.IsHidden = hidden;
        }

        /// <summary>Moves the items' geometry by the transform's translation.</summary>
        public void OverridePermanentTransform(IEnumerable<ModelItem> items, Transform3D transform, bool updateModel)
        {
            foreach (var item in items.SelectMany(i => new[] { i }.Concat(i.Descendants)).Where(i => i.Geometry != null && !i.Geometry.IsEmpty))
                item.Geometry = new BoundingBox3D(item.Geometry.Min.Add(transform.Translation), item.Geometry.Max.Add(transform.Translation));
        }

        public IEnumerator<Model> GetEnumerator() => models.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class DocumentCurrentSelection
    {
        public ModelItemCollection SelectedItems { get; } = new ModelItemCollection();

        public bool IsEmpty => SelectedItems.IsEmpty;

        public Selection CreateCopy() => new Selection(SelectedItems);

        public void CopyFrom(Selection selection) => CopyFrom(selection.Items);

        public void CopyFrom(IEnumerable<ModelItem> items)
        {
            var list = items.ToList();
            SelectedItems.Clear();
            SelectedItems.AddRange(list);
        }

        public void Clear() => SelectedItems.Clear();

        public void AddRange(IEnumerable<ModelItem> items) => SelectedItems.AddRange(items);
    }

    public class DocumentCurrentViewpoint
    {
        public Viewpoint Value { get; private set; } = new Viewpoint();

        public void CopyFrom(Viewpoint viewpoint) => Value = viewpoint.CreateCopy();
    }

    public class DocumentSavedViewpoints
    {
        private readonly Document document;

        internal DocumentSavedViewpoints(Document document) { this.document = document; }

        public GroupItem RootItem { get; } = new GroupItem();

        public SavedItemCollection Value => RootItem.Children;

        public SavedItem CurrentSavedViewpoint { get; set; }

        public void Remove(SavedItem item) => item.Parent?.Children.Remove(item);

        public void AddComment(SavedItem item, Comment comment) => item.Comments.Add(comment);

        public void AddCopy(GroupItem parent, SavedItem item) => parent.Children.Add(item.CreateCopy());

        public void ReplaceFromCurrentView(SavedViewpoint savedViewpoint) => savedViewpoint.Viewpoint = document.CurrentViewpoint.Value.CreateCopy();
    }

    public class DocumentGrids
    {
        public GridSystem ActiveSystem { get; set; }
    }

    public class DocumentTool
    {
        public Tool Value { get; set; } = Tool.Select;

        public Plugins.ToolPlugin CustomToolPlugin { get; private set; }

        public void SetCustomToolPlugin(Plugins.ToolPlugin plugin)
        {
            CustomToolPlugin = plugin;
            Value = Tool.CustomToolPlugin;
        }
    }
}
