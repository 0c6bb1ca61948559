// Stand-in for the Navisworks API's clash detective data (not served here): clash tests, results and groups as saved items a test fills.
using System;
using System.Linq;
using Autodesk.Navisworks.Api.DocumentParts;

namespace Autodesk.Navisworks.Api.Clash
{
    public enum ClashResultStatus { New, Active, Reviewed, Approved, Resolved }

    public interface IClashResult
    {
        string DisplayName { get; }
        string Description { get; }
        ClashResultStatus Status { get; set; }
        string AssignedTo { get; }
        string ApprovedBy { get; }
        string ResolvedBy { get; }
        string Priority { get; }
        Point3D Center { get; }
        double Distance { get; }
        DateTime? CreatedTime { get; }
        DateTime? ApprovedTime { get; }
        DateTime? ResolvedTime { get; }
        ModelItemCollection Selection1 { get; }
        ModelItemCollection Selection2 { get; }
        ClashResult RepresentativeResult { get; }
        CommentCollection Comments { get; }
    }

    public class ClashResult : SavedItem, IClashResult
    {
        public string Description { get; set; }
        public ClashResultStatus Status { get; set; }
        public string AssignedTo { get; set; }
        public string ApprovedBy { get; set; }
        public string ResolvedBy { get; set; }
        public string Priority { get; set; }
        public double Distance { get; set; }
        public DateTime? CreatedTime { get; set; }
        public DateTime? ApprovedTime { get; set; }
        public DateTime? ResolvedTime { get; set; }
        public ModelItem Item1 { get; set; }
        public ModelItem Item2 { get; set; }

        /// <summary>The overlap of the two items' extents (their union when they do not overlap).</summary>
        public BoundingBox3D BoundingBox
        {
            get
            {
                var a = Item1?.BoundingBox() ?? new BoundingBox3D();
                var b = Item2?.BoundingBox() ?? new BoundingBox3D();
                if (a.IsEmpty || b.IsEmpty) return a.IsEmpty ? b : a;
                var min = new Point3D(Math.Max(a.Min.X, b.Min.X), Math.Max(a.Min.Y, b.Min.Y), Math.Max(a.Min.Z, b.Min.Z));
                var max = new Point3D(Math.Min(a.Max.X, b.Max.X), Math.Min(a.Max.Y, b.Max.Y), Math.Min(a.Max.Z, b.Max.Z));
                return min.X <= max.X && min.Y <= max.Y && min.Z <= max.Z ? new BoundingBox3D(min, max) : a.Extend(b);
            }
        }

        /// <summary>
        /// The centre here is the middle of the box computed from the two items' extents, unlike
        /// Navisworks, where a result's centre is the clash point that the test run records.
        /// </summary>
        public Point3D Center => BoundingBox.Center;

        public ModelItemCollection Selection1 => Collect(Item1);
        public ModelItemCollection Selection2 => Collect(Item2);
        public ClashResult RepresentativeResult => this;

        private static ModelItemCollection Collect(ModelItem item)
        {
            var collection = new ModelItemCollection();
            if (item != null) collection.Add(item);
            return collection;
        }
    }

    /// <summary>A group of clash results; its figures are those of its results.</summary>
    public class ClashResultGroup : GroupItem, IClashResult
    {
        private ClashResult[] Results => Children.OfType<ClashResult>().ToArray();

        public string Description { get; set; }
        public ClashResultStatus Status { get; set; }
        public string AssignedTo { get; set; }
        public string ApprovedBy { get; set; }
        public string ResolvedBy { get; set; }
        public string Priority { get; set; }
        public Point3D Center => Results.Aggregate(new BoundingBox3D(), (box, r) => box.Extend(r.Center)).Center;
        public double Distance => Results.Select(r => r.Distance).DefaultIfEmpty().Min();
        public DateTime? CreatedTime => Results.Min(r => r.CreatedTime);
        public DateTime? ApprovedTime { get; set; }
        public DateTime? ResolvedTime { get; set; }
        public ClashResult RepresentativeResult => Results.FirstOrDefault();
        public ModelItemCollection Selection1 => Collect(r => r.Item1);
        public ModelItemCollection Selection2 => Collect(r => r.Item2);

        private ModelItemCollection Collect(Func<ClashResult, ModelItem> item)
        {
            var collection = new ModelItemCollection();
            collection.AddRange(Results.Select(item).Where(i => i != null).Distinct());
            return collection;
        }
    }

    public class ClashTest : GroupItem
    {
    }

    public class ClashTestsData
    {
        public ClashTestsData(GroupItem testsRoot) { TestsRoot = testsRoot; }

        public GroupItem TestsRoot { get; }
    }

    public class DocumentClashTests
    {
        public ClashTestsData Value { get; private set; } = new ClashTestsData(new GroupItem());

        public SavedItemCollection Tests => Value.TestsRoot.Children;

        public ClashTestsData CreateCopy() => new ClashTestsData((GroupItem)Value.TestsRoot.CreateCopy());

        public void CopyFrom(ClashTestsData data) => Value = new ClashTestsData((GroupItem)data.TestsRoot.CreateCopy());
    }

    public class DocumentClash : IDocumentClash
    {
        public DocumentClashTests TestsData { get; } = new DocumentClashTests();
    }
}
