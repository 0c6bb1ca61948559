// Stand-in for the Navisworks API's model tree (not served here): models, model items, their properties and searches, as plain in-memory objects a test fills.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Navisworks.Api
{
    /// <summary>
    /// Builds a Navisworks-like model tree in memory: AddChild links a child to its parent, and a
    /// Model marks only its root item, so HasModel is true for roots alone. Descendants,
    /// AncestorsAndSelf, bounding boxes, Invert and Search.FindAll walk that tree anew on each
    /// call. Property lookups compare names with plain string equality and take the first match.
    /// </summary>
    public class Model : NativeHandle
    {
        public Model(ModelItem rootItem, string fileName, string sourceFileName = null)
        {
            RootItem = rootItem;
            FileName = fileName;
            SourceFileName = sourceFileName;
            rootItem.Model = this;
        }

        public ModelItem RootItem { get; }
        public string FileName { get; }
        public string SourceFileName { get; }
    }

    public class ModelItem : NativeHandle
    {
        private readonly List<ModelItem> children = new List<ModelItem>();

        public string DisplayName { get; set; }
        public string ClassName { get; set; }
        public string ClassDisplayName { get; set; }
        public Guid InstanceGuid { get; set; }
        public bool IsComposite { get; set; }
        public bool IsCollection { get; set; }
        public bool IsLayer { get; set; }
        public bool IsHidden { get; set; }

        /// <summary>The item's own geometry extent (test data); a parent's extent is that of its descendants.</summary>
        public BoundingBox3D Geometry { get; set; }

        public PropertyCategoryCollection PropertyCategories { get; } = new PropertyCategoryCollection();

        public ModelItem Parent { get; private set; }

        /// <summary>The model this item is the root of, else null.</summary>
        public Model Model { get; internal set; }

        public bool HasModel => Model != null;

        public ModelItemEnumerableCollection Children => new ModelItemEnumerableCollection(children);

        public ModelItemEnumerableCollection Descendants => new ModelItemEnumerableCollection(children.SelectMany(c => new[] { c }.Concat(c.Descendants)));

        public ModelItemEnumerableCollection AncestorsAndSelf => new ModelItemEnumerableCollection(Ancestors(this));

        public ModelItem AddChild(ModelItem child)
        {
            child.Parent = this;
            children.Add(child);
            return child;
        }

        public bool IsSameInstance(ModelItem other) => other != null && (ReferenceEquals(this, other) || InstanceGuid != Guid.Empty && InstanceGuid == other.InstanceGuid);

        /// <summary>
        /// The box comes only from the Geometry values a test sets on this item and its
        /// descendants, whereas Navisworks computes an item's bounding box from the loaded model's
        /// geometry.
        /// </summary>
        public BoundingBox3D BoundingBox() => Descendants.Aggregate(new BoundingBox3D().Extend(Geometry), (box, item) => box.Extend(item.Geometry));

        private static IEnumerable<ModelItem> Ancestors(ModelItem item)
        {
            for (var current = item; current != null; current = current.Parent)
                yield return current;
        }
    }

    public class ModelItemEnumerableCollection : IEnumerable<ModelItem>
    {
        private readonly IEnumerable<ModelItem> items;

        public ModelItemEnumerableCollection(IEnumerable<ModelItem> items) { this.items = items; }

        public ModelItem First => items.FirstOrDefault();

        public IEnumerator<ModelItem> GetEnumerator() => items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ModelItemCollection : ModelItemEnumerableCollection
    {
        private readonly List<ModelItem> list;

        public ModelItemCollection() : this(new List<ModelItem>()) { }

        private ModelItemCollection(List<ModelItem> list) : base(list) { this.list = list; }

        public int Count => list.Count;

        public bool IsEmpty => list.Count == 0;

        public void Add(ModelItem item) => list.Add(item);

        public void AddRange(IEnumerable<ModelItem> items) => list.AddRange(items);

        public void Clear() => list.Clear();

        /// <summary>Replaces the collection by the topmost items of the document that neither are in it, below one of its items, nor above one.</summary>
        public void Invert(Document document)
        {
            var covered = new HashSet<ModelItem>(list.SelectMany(i => new[] { i }.Concat(i.Descendants)));
            var above = new HashSet<ModelItem>(list.SelectMany(i => i.AncestorsAndSelf.Skip(1)));
            var inverted = document.Models.SelectMany(m => new[] { m.RootItem }.Concat(m.RootItem.Descendants))
                .Where(i => !covered.Contains(i) && !above.Contains(i) && (i.Parent == null || above.Contains(i.Parent)))
                .ToList();
            list.Clear();
            list.AddRange(inverted);
        }

        public BoundingBox3D BoundingBox() => list.Aggregate(new BoundingBox3D(), (box, item) => box.Extend(item.BoundingBox()));
    }

    public class Selection
    {
        internal Selection(IEnumerable<ModelItem> items) { Items = items.ToList(); }

        internal List<ModelItem> Items { get; }
    }

    public class PropertyCategoryNames
    {
        public const string Item = "LcOaNode";
    }

    public class DataPropertyNames
    {
        public const string ItemGuid = "LcOaNodeGuid";
    }

    public class NamedConstant
    {
        public NamedConstant(string name, string displayName) { Name = name; DisplayName = displayName; }

        public string Name { get; }
        public string DisplayName { get; }
    }

    public class VariantData
    {
        private readonly object value;

        public VariantData(object value) { this.value = value; }

        public bool IsDisplayString => value is string;
        public bool IsInt32 => value is int;

        public int ToInt32() => (int)value;

        public string ToDisplayString() => Convert.ToString(value);

        public override string ToString() => ToDisplayString();
    }

    public class DataProperty : NativeHandle
    {
        public DataProperty(string name, string displayName, object value, NamedConstant combinedName = null)
        {
            Name = name;
            DisplayName = displayName;
            Value = new VariantData(value);
            CombinedName = combinedName ?? new NamedConstant(name, displayName);
        }

        public string Name { get; }
        public string DisplayName { get; }
        public NamedConstant CombinedName { get; }
        public VariantData Value { get; }
    }

    public class DataPropertyCollection : List<DataProperty>
    {
        public DataProperty FindPropertyByName(string name) => this.FirstOrDefault(p => p.Name == name);

        public DataProperty FindPropertyByDisplayName(string displayName) => this.FirstOrDefault(p => p.DisplayName == displayName);

        public DataProperty FindPropertyByCombinedName(NamedConstant combinedName) =>
            this.FirstOrDefault(p => p.CombinedName.Name == combinedName.Name && p.CombinedName.DisplayName == combinedName.DisplayName);
    }

    public class PropertyCategory : NativeHandle
    {
        public PropertyCategory(string name, string displayName) { Name = name; DisplayName = displayName; }

        public string Name { get; }
        public string DisplayName { get; }
        public DataPropertyCollection Properties { get; } = new DataPropertyCollection();
    }

    public class PropertyCategoryCollection : List<PropertyCategory>
    {
        public PropertyCategory FindCategoryByName(string name) => this.FirstOrDefault(c => c.Name == name);

        public DataProperty FindPropertyByName(string categoryName, string propertyName) =>
            FindCategoryByName(categoryName)?.Properties.FindPropertyByName(propertyName);

        public DataProperty FindPropertyByDisplayName(string categoryDisplayName, string propertyDisplayName) =>
            this.FirstOrDefault(c => c.DisplayName == categoryDisplayName)?.Properties.FindPropertyByDisplayName(propertyDisplayName);
    }

    public enum SearchLocations { Self, Descendants, DescendantsAndSelf }

    public class SearchCondition
    {
        private readonly Func<ModelItem, bool> match;

        private SearchCondition(Func<ModelItem, bool> match) { this.match = match; }

        public static SearchCondition HasPropertyByName(string categoryName, string propertyName) =>
            new SearchCondition(i => i.PropertyCategories.FindPropertyByName(categoryName, propertyName) != null);

        internal bool Matches(ModelItem item) => match(item);
    }

    /// <summary>A search over the items of <see cref="Selection"/>, at <see cref="Locations"/>, for items meeting every condition.</summary>
    public class Search
    {
        public ModelItemCollection Selection { get; } = new ModelItemCollection();

        public List<SearchCondition> SearchConditions { get; } = new List<SearchCondition>();

        public SearchLocations Locations { get; set; } = SearchLocations.DescendantsAndSelf;

        /// <summary>
        /// This stub ignores the document and keepSelection arguments: results come only from
        /// walking Selection at Locations, with duplicates removed, whereas the Navisworks search
        /// runs against the given document.
        /// </summary>
        public ModelItemCollection FindAll(Document document, bool keepSelection)
        {
            var found = new ModelItemCollection();
            found.AddRange(Selection
                .SelectMany(i => Locations == SearchLocations.Self ? new[] { i } : Locations == SearchLocations.Descendants ? i.Descendants : new[] { i }.Concat(i.Descendants))
                .Where(i => SearchConditions.All(c => c.Matches(i)))
                .Distinct());
            return found;
        }
    }
}
