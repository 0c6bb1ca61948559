// Stand-in for the Navisworks COM API and its bridge (Autodesk.Navisworks.Api.Interop.ComApi, Autodesk.Navisworks.Api.ComApi; not served here): the COM view of the active in-memory document.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Autodesk.Navisworks.Api.Clash;
using Autodesk.Navisworks.Api.Interop.ComApi;

namespace Autodesk.Navisworks.Api.Interop.ComApi
{
    public enum nwEObjectType { eObjectType_nwOaProperty, eObjectType_nwOaPropertyVec, eObjectType_nwOpAnonView, eObjectType_nwOpView }

    public enum nwETestResultStatus { eTestResultStatus_NEW, eTestResultStatus_ACTIVE, eTestResultStatus_REVIEWED, eTestResultStatus_APPROVED, eTestResultStatus_RESOLVED }

    public interface InwOaPath { }

    public interface InwOpSelection { }

    public interface InwOpAnonView { }

    public interface InwOaProperty
    {
        string name { get; set; }
        string UserName { get; set; }
        object value { get; set; }
    }

    public interface InwOaPropertyColl : IEnumerable
    {
        void Add(object property);
    }

    public interface InwOaPropertyVec
    {
        InwOaPropertyColl Properties();
    }

    public interface InwOaPropertyAttribute
    {
        InwOaPropertyColl Properties();
    }

    public interface InwGUIAttribute2
    {
        bool UserDefined { get; }
        string ClassUserName { get; }
        InwOaPropertyColl Properties();
    }

    public interface InwGUIAttributesColl : IEnumerable { }

    public interface InwGUIPropertyNode2
    {
        InwGUIAttributesColl GUIAttributes();
        void SetUserDefined(int ndx, string user_name, string internal_name, InwOaPropertyVec props);
    }

    public interface InwOpComment3
    {
        string Body { get; }
    }

    public interface InwCommentsColl : IEnumerable
    {
        int Count { get; }
        InwOpComment3 Last();
        void RemoveLast();
    }

    public interface InwLPos3f
    {
        double data1 { get; }
        double data2 { get; }
        double data3 { get; }
    }

    public interface InwLBox3f
    {
        InwLPos3f min_pos { get; }
        InwLPos3f max_pos { get; }
    }

    public interface InwOclTestResult
    {
        string name { get; }
        nwETestResultStatus status { get; }
        InwLBox3f Bound { get; }
        InwCommentsColl Comments();
        object CreatePicture(object a, object b, object width, object height, object c);
    }

    public interface InwOclTestResult2 : InwOclTestResult { }

    public interface InwTestResultsColl : IEnumerable
    {
        int Count { get; }
    }

    public interface InwOclClashTest
    {
        string name { get; }
        InwTestResultsColl results();
    }

    public interface InwOclClashTest2 : InwOclClashTest { }

    public interface InwClashTestsColl : IEnumerable { }

    public interface InwOpClashElement
    {
        bool nwInvalidated { get; set; }
        InwClashTestsColl Tests();
    }

    public interface InwPluginsColl : IEnumerable { }

    public interface InwOpSavedView
    {
        string name { get; }
    }

    public interface InwSavedViewsColl : IEnumerable { }

    public interface InwOpView : InwOpSavedView
    {
        bool ApplyHideAttribs { get; }
        bool ApplyMaterialAttribs { get; }
    }

    public interface InwOpFolderView : InwOpSavedView
    {
        InwSavedViewsColl SavedViews();
    }

    public interface InwOpState10
    {
        InwOpSelection CurrentSelection { get; set; }
        bool SmartTagsEnabled { get; set; }
        InwOaPropertyAttribute GetIOPluginOptions(string name);
        void DriveIOPlugin(string name, string fileName, object options);
        void ZoomInCurViewOnSel(InwOpSelection selection);
        object GetGUIPropertyNode(InwOaPath path, bool create);
        object ObjectFactory(nwEObjectType type, object a, object b);
        void DeleteSelectedFiles();
        InwSavedViewsColl SavedViews();
        InwPluginsColl Plugins();
        string SmartTagText(InwOaPath path);
    }
}

namespace Autodesk.Navisworks.Api.ComApi
{
    /// <summary>The bridge between the .NET and the COM views of the active document.</summary>
    public static class ComApiBridge
    {
        public static InwOpState10 State { get; } = new ComState();

        public static InwOpSelection ToInwOpSelection(ModelItemCollection items) => new ComSelection(items.ToList());

        public static InwOaPath ToInwOaPath(ModelItem item) => new ComPath(item);
    }

    internal class Coll<T> : InwOaPropertyColl, InwGUIAttributesColl, InwTestResultsColl, InwClashTestsColl, InwPluginsColl, InwSavedViewsColl
    {
        internal readonly List<T> Items;

        public Coll(IEnumerable<T> items) { Items = items.ToList(); }

        public int Count => Items.Count;

        public void Add(object item) => Items.Add((T)item);

        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    internal class ComSelection : InwOpSelection
    {
        public ComSelection(List<ModelItem> items) { Items = items; }

        public List<ModelItem> Items { get; }
    }

    internal class ComPath : InwOaPath
    {
        public ComPath(ModelItem item) { Item = item; }

        public ModelItem Item { get; }
    }

    internal class ComProperty : InwOaProperty
    {
        public string name { get; set; }
        public string UserName { get; set; }
        public object value { get; set; }
    }

    internal class ComPropertyVec : InwOaPropertyVec, InwOaPropertyAttribute
    {
        private readonly Coll<object> properties = new Coll<object>(Enumerable.Empty<object>());

        public InwOaPropertyColl Properties() => properties;
    }

    internal class ComAttribute : InwGUIAttribute2
    {
        private readonly PropertyCategory category;

        public ComAttribute(PropertyCategory category) { this.category = category; }

        public bool UserDefined => true;
        public string ClassUserName => category.DisplayName;

        public InwOaPropertyColl Properties() =>
            new Coll<object>(category.Properties.Select(p => new ComProperty { name = p.Name, UserName = p.DisplayName, value = p.Value.ToDisplayString() }));
    }

    /// <summary>The COM property node of an item: its user-defined categories are categories of the .NET item.</summary>
    internal class ComPropertyNode : InwGUIPropertyNode2
    {
        private readonly ModelItem item;

        public ComPropertyNode(ModelItem item) { this.item = item; }

        private List<PropertyCategory> UserCategories => item.PropertyCategories.Where(c => c.Name.StartsWith("LcOaPropOverrideCat", StringComparison.Ordinal)).ToList();

        public InwGUIAttributesColl GUIAttributes() => new Coll<ComAttribute>(UserCategories.Select(c => new ComAttribute(c)));

        /// <summary>Index 0 adds a user-defined category; index n replaces the n-th one.</summary>
        public void SetUserDefined(int ndx, string user_name, string internal_name, InwOaPropertyVec props)
        {
            // The new category is always added at the end, so replacing the n-th user category
            // moves it behind the others.
            var category = new PropertyCategory("LcOaPropOverrideCat" + internal_name, user_name);
            category.Properties.AddRange(props.Properties().Cast<InwOaProperty>().Select(p => new DataProperty(p.name, p.UserName, p.value)));
            if (ndx > 0)
                item.PropertyCategories.Remove(UserCategories[ndx - 1]);
            item.PropertyCategories.Add(category);
        }
    }

    internal class ComComment : InwOpComment3
    {
        public string Body { get; set; }
    }

    internal class ComComments : InwCommentsColl
    {
        private readonly CommentCollection comments;

        public ComComments(CommentCollection comments) { this.comments = comments; }

        public int Count => comments.Count;

        public InwOpComment3 Last() => new ComComment { Body = comments.Last().Body };

        public void RemoveLast() => comments.RemoveAt(comments.Count - 1);

        public IEnumerator GetEnumerator() => comments.Select(c => new ComComment { Body = c.Body }).GetEnumerator();
    }

    internal class ComPos : InwLPos3f
    {
        public ComPos(Point3D p) { data1 = p.X; data2 = p.Y; data3 = p.Z; }

        public double data1 { get; }
        public double data2 { get; }
        public double data3 { get; }
    }

    internal class ComBox : InwLBox3f
    {
        public ComBox(BoundingBox3D box) { min_pos = new ComPos(box.Min); max_pos = new ComPos(box.Max); }

        public InwLPos3f min_pos { get; }
        public InwLPos3f max_pos { get; }
    }

    /// <summary>A picture as COM hands it out: a bitmap handle and a palette handle.</summary>
    public class ComPicture
    {
        public long Handle { get; set; }
        public long hPal { get; set; }
    }

    internal class ComTestResult : InwOclTestResult2
    {
        private readonly ClashResult result;

        public ComTestResult(ClashResult result) { this.result = result; }

        public string name => result.DisplayName;
        public nwETestResultStatus status => (nwETestResultStatus)(int)result.Status;
        public InwLBox3f Bound => new ComBox(result.BoundingBox);

        public InwCommentsColl Comments() => new ComComments(result.Comments);

        /// <summary>Renders the result's view (a blank picture: the stand-in draws no geometry).</summary>
        public object CreatePicture(object a, object b, object width, object height, object c)
        {
            using (var bitmap = new Bitmap(Math.Max(1, Convert.ToInt32(width)), Math.Max(1, Convert.ToInt32(height))))
                return new ComPicture { Handle = (long)bitmap.GetHbitmap() };
        }
    }

    internal class ComClashTest : InwOclClashTest2
    {
        private readonly ClashTest test;

        public ComClashTest(ClashTest test) { this.test = test; }

        public string name => test.DisplayName;

        public InwTestResultsColl results() => new Coll<InwOclTestResult2>(Flatten(test).Select(r => new ComTestResult(r)));

        private static IEnumerable<ClashResult> Flatten(GroupItem group) =>
            group.Children.SelectMany(c => c is GroupItem g ? Flatten(g) : c is ClashResult r ? new[] { r } : Enumerable.Empty<ClashResult>());
    }

    internal class ComClashElement : InwOpClashElement
    {
        public bool nwInvalidated { get; set; }

        public InwClashTestsColl Tests() => new Coll<InwOclClashTest2>(
            ((DocumentClash)Application.ActiveDocument.Clash).TestsData.Tests.OfType<ClashTest>().Select(t => new ComClashTest(t)));
    }

    internal class ComSavedView : InwOpView
    {
        public string name { get; set; }
        public bool ApplyHideAttribs { get; set; }
        public bool ApplyMaterialAttribs { get; set; }
    }

    internal class ComFolderView : InwOpFolderView
    {
        private readonly GroupItem group;

        public ComFolderView(GroupItem group) { this.group = group; }

        public string name => group.DisplayName;

        public InwSavedViewsColl SavedViews() => ComState.ToComViews(group);
    }

    internal class ComState : InwOpState10
    {
        private static Document Document => Application.ActiveDocument;

        public bool SmartTagsEnabled { get; set; } = true;

        public InwOpSelection CurrentSelection
        {
            get => new ComSelection(Document.CurrentSelection.SelectedItems.ToList());
            set => Document.CurrentSelection.CopyFrom(((ComSelection)value).Items);
        }

        /// <summary>
        /// Ignores the plug-in name and always offers the same three image options with no values;
        /// Navisworks returns the named plug-in's own options.
        /// </summary>
        public InwOaPropertyAttribute GetIOPluginOptions(string name)
        {
            var options = new ComPropertyVec();
            foreach (var option in new[] { "export.image.format", "export.image.width", "export.image.height" })
                options.Properties().Add(new ComProperty { name = option, UserName = option });
            return options;
        }

        /// <summary>Drives an export plug-in; "lcodpimage" writes the view as a PNG (blank: the stand-in draws no geometry).</summary>
        public void DriveIOPlugin(string name, string fileName, object options)
        {
            // Only the image export is driven here; Navisworks drives any installed export plug-in
            // by name. The options must carry the width and height entries, or the dictionary
            // lookup throws KeyNotFoundException.
            if (name != "lcodpimage")
                throw new ArgumentException("Unknown export plug-in: " + name, nameof(name));
            var values = ((InwOaPropertyAttribute)options).Properties().Cast<InwOaProperty>().ToDictionary(p => p.name, p => p.value);
            using (var bitmap = new Bitmap(Convert.ToInt32(values["export.image.width"]), Convert.ToInt32(values["export.image.height"])))
                bitmap.Save(fileName, System.Drawing.Imaging.ImageFormat.Png);
        }

        /// <summary>Turns the current camera towards the selection's extent.</summary>
        public void ZoomInCurViewOnSel(InwOpSelection selection)
        {
            var items = new ModelItemCollection();
            items.AddRange(((ComSelection)selection).Items);
            var box = items.BoundingBox();
            if (box.IsEmpty) return;
            // The camera's position and field stay unchanged, unlike Navisworks, which also zooms
            // the view to fit the selection.
            var viewpoint = Document.CurrentViewpoint.Value.CreateCopy();
            viewpoint.PointAt(box.Center);
            Document.CurrentViewpoint.CopyFrom(viewpoint);
        }

        /// <summary>
        /// Ignores the create flag and returns a fresh node on each call.
        /// </summary>
        public object GetGUIPropertyNode(InwOaPath path, bool create) => new ComPropertyNode(((ComPath)path).Item);

        /// <summary>
        /// Ignores both extra arguments, and every type other than a property, the view types
        /// included, gives a property vector; Navisworks creates the requested kind of object.
        /// </summary>
        public object ObjectFactory(nwEObjectType type, object a, object b) =>
            type == nwEObjectType.eObjectType_nwOaProperty ? new ComProperty() : (object)new ComPropertyVec();

        /// <summary>Removes the models whose root items are selected.</summary>
        public void DeleteSelectedFiles()
        {
            foreach (var model in Document.Models.Where(m => Document.CurrentSelection.SelectedItems.Contains(m.RootItem)).ToList())
                Document.Models.Remove(model);
        }

        public InwSavedViewsColl SavedViews() => ToComViews(Document.SavedViewpoints.RootItem);

        /// <summary>
        /// Holds just the clash element, while Navisworks lists each loaded plug-in.
        /// </summary>
        public InwPluginsColl Plugins() => new Coll<object>(new object[] { new ComClashElement() });

        public string SmartTagText(InwOaPath path)
        {
            var item = ((ComPath)path).Item;
            return "Item Name: " + item.DisplayName + Environment.NewLine + "Item Type: " + item.ClassDisplayName;
        }

        /// <summary>
        /// Every plain saved view reports hide and material overrides as applied, whatever the
        /// viewpoint holds.
        /// </summary>
        internal static InwSavedViewsColl ToComViews(GroupItem group) => new Coll<InwOpSavedView>(group.Children.Select(c => c is GroupItem g
            ? new ComFolderView(g)
            : (InwOpSavedView)new ComSavedView { name = c.DisplayName, ApplyHideAttribs = true, ApplyMaterialAttribs = true }));
    }
}
