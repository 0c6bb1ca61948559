// Stand-in for the Revit API's document and elements (Autodesk.Revit.DB, RevitAPI.dll; not served here): a document is a plain in-memory list of elements that a test fills with Add.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;

namespace Autodesk.Revit.DB
{
    public class Document
    {
        private readonly List<Element> elements = new List<Element>();
        private long nextId = 1000;

        public Document()
        {
            Create = new Creation.Document(this);
            PrintManager = new PrintManager(this);
        }

        public Application Application { get; set; }

        public Creation.Document Create { get; }

        public string Title { get; set; } = string.Empty;

        public string PathName { get; set; } = string.Empty;

        public bool IsFamilyDocument { get; set; }

        public bool IsWorkshared { get; set; }

        public bool IsLinked { get; set; }

        public bool IsDetached { get; set; }

        public bool IsModelInCloud { get; set; }

        public View ActiveView { get; set; }

        public PrintManager PrintManager { get; }

        public Settings Settings { get; } = new Settings();

        public PhaseArray Phases { get; } = new PhaseArray();

        public ProjectLocation ActiveProjectLocation { get; set; } = new ProjectLocation();

        public ModelPath CentralModelPath { get; set; }

        /// <summary>What LoadFamily finds in a family file: the family files the test puts beside the model.</summary>
        public IDictionary<string, Family> FamilyFiles { get; } = new Dictionary<string, Family>(StringComparer.OrdinalIgnoreCase);

        internal IEnumerable<Element> Elements => elements;

        /// <summary>Adds an element to the document and gives it an id (and a unique id if it has none).</summary>
        public T Add<T>(T element) where T : Element
        {
            element.Document = this;
            element.Id ??= new ElementId(nextId++);
            element.UniqueId ??= Guid.NewGuid().ToString() + "-" + element.Id.Value.ToString("x8");
            elements.Add(element);
            return element;
        }

        public Element GetElement(ElementId id) => id == null ? null : elements.FirstOrDefault(e => e.Id == id);

        public Element GetElement(string uniqueId) => elements.FirstOrDefault(e => e.UniqueId == uniqueId);

        public ICollection<ElementId> Delete(ElementId elementId) => Delete(new[] { elementId });

        /// <summary>
        /// Revit also deletes the elements that depend on the listed ones, returns their ids too,
        /// and needs an open transaction, but this stub removes only the listed elements and needs
        /// none.
        /// </summary>
        public ICollection<ElementId> Delete(ICollection<ElementId> elementIds)
        {
            var deleted = elements.Where(e => elementIds.Contains(e.Id)).ToList();
            foreach (var element in deleted)
            {
                elements.Remove(element);
                element.IsValidObject = false;
            }

            return deleted.Select(e => e.Id).ToList();
        }

        /// <summary>
        /// This is always feet here, whereas Revit returns the units the project is set to.
        /// </summary>
        public Units GetUnits() => new Units();

        public ModelPath GetWorksharingCentralModelPath() => CentralModelPath;

        /// <summary>
        /// Revit loads the family from the file on disk, but this stub only looks the name up in
        /// FamilyFiles, first as given and then without folder and extension.
        /// </summary>
        public bool LoadFamily(string filename, out Family family)
        {
            if (!FamilyFiles.TryGetValue(filename, out family) && !FamilyFiles.TryGetValue(Path.GetFileNameWithoutExtension(filename), out family))
            {
                return false;
            }

            if (!elements.Contains(family))
            {
                Add(family);
                foreach (var symbol in family.Symbols)
                {
                    Add(symbol);
                }
            }

            return true;
        }

        /// <summary>
        /// The body is empty: Revit pulls the latest changes from the central model here, while
        /// this stub leaves the document unchanged.
        /// </summary>
        public void ReloadLatest(ReloadLatestOptions options)
        {
        }

        /// <summary>Writes an IFC file naming the elements the options let through (the view's when a view is filtered).</summary>
        public bool Export(string folder, string name, IFCExportOptions options)
        {
            // Revit's exporter writes geometry and properties, but here each element that is not a
            // type, view or family becomes one proxy row without geometry, and the result is
            // always true.
            IEnumerable<Element> exported = elements.Where(e => !(e is ElementType) && !(e is View) && !(e is Family));
            if (options.FilterViewId != null && options.FilterViewId != ElementId.InvalidElementId && GetElement(options.FilterViewId) is View view)
            {
                exported = exported.Where(e => !view.HiddenElementIds.Contains(e.Id));
            }

            var lines = new List<string> { "ISO-10303-21;", "HEADER;", $"FILE_NAME('{name}');", $"FILE_SCHEMA(('{options.FileVersion}'));", "ENDSEC;", "DATA;" };
            lines.AddRange(exported.Select((e, i) => $"#{i + 1}=IFCBUILDINGELEMENTPROXY('{e.UniqueId}',$,'{e.Name}',$,$,$,$,$,$);"));
            lines.Add("ENDSEC;");
            lines.Add("END-ISO-10303-21;");
            File.WriteAllLines(Path.Combine(folder, Path.HasExtension(name) ? name : name + ".ifc"), lines);
            return true;
        }

        /// <summary>Writes the view's image: a PNG of the requested pixel size.</summary>
        public void ExportImage(ImageExportOptions options)
        {
            // Revit renders the view in the chosen file type, but this stub writes a blank white
            // PNG whatever the view, adds .png to a path without an extension, and treats a
            // PixelSize below 1 as 1.
            var path = Path.HasExtension(options.FilePath) ? options.FilePath : options.FilePath + ".png";
            File.WriteAllBytes(path, BlankPng.Create(Math.Max(1, options.PixelSize)));
        }

        /// <summary>Sends the views to the selected print driver; the driver writes the files.</summary>
        public void Print(ViewSet views, bool useCurrentPrintSettings) => PrintManager.Print(views);
    }

    public class ElementId : IEquatable<ElementId>
    {
        public ElementId(long id)
        {
            Value = id;
        }

        public ElementId(BuiltInCategory id)
        {
            Value = (long)id;
        }

        public ElementId(BuiltInParameter id)
        {
            Value = (long)id;
        }

        public static ElementId InvalidElementId => new ElementId(-1);

        public long Value { get; }

        public bool Equals(ElementId other) => other is not null && other.Value == Value;

        public override bool Equals(object obj) => Equals(obj as ElementId);

        public override int GetHashCode() => Value.GetHashCode();

        public override string ToString() => Value.ToString();

        public static bool operator ==(ElementId a, ElementId b) => a is null ? b is null : a.Equals(b);

        public static bool operator !=(ElementId a, ElementId b) => !(a == b);
    }

    public class Element
    {
        private readonly Dictionary<BuiltInParameter, Parameter> builtInParameters = new Dictionary<BuiltInParameter, Parameter>();

        public ElementId Id { get; set; }

        public string UniqueId { get; set; }

        public virtual string Name { get; set; } = string.Empty;

        public Category Category { get; set; }

        public Location Location { get; set; }

        public Document Document { get; internal set; }

        public bool IsValidObject { get; internal set; } = true;

        /// <summary>The element's box in model coordinates (the same in every view); null when it has no geometry.</summary>
        public BoundingBoxXYZ BoundingBox { get; set; }

        public bool CanBeHiddenInViews { get; set; } = true;

        public List<Parameter> Parameters { get; } = new List<Parameter>();

        public BoundingBoxXYZ get_BoundingBox(View view) => BoundingBox;

        public bool CanBeHidden(View view) => CanBeHiddenInViews;

        public Parameter get_Parameter(BuiltInParameter parameterId) => builtInParameters.TryGetValue(parameterId, out var p) ? p : null;

        /// <summary>Sets a built-in parameter's value (a test fills the element this way).</summary>
        public Parameter SetParameter(BuiltInParameter parameterId, object value)
        {
            if (!builtInParameters.TryGetValue(parameterId, out var parameter))
            {
                builtInParameters[parameterId] = parameter = new Parameter(parameterId.ToString());
            }

            parameter.Value = value;
            return parameter;
        }

        public IList<Parameter> GetParameters(string name) => Parameters.Where(p => p.Definition.Name == name).ToList();
    }

    public class ElementType : Element
    {
    }

    public class Parameter
    {
        public Parameter(string name, object value = null, ForgeTypeId groupTypeId = null, ForgeTypeId unitTypeId = null)
        {
            Definition = new Definition(name, groupTypeId ?? new ForgeTypeId(string.Empty));
            Value = value;
            UnitTypeId = unitTypeId;
        }

        public Definition Definition { get; }

        public object Value { get; set; }

        public ForgeTypeId UnitTypeId { get; set; }

        public bool HasValue => Value != null;

        public double AsDouble() => Value == null ? 0 : Convert.ToDouble(Value);

        public int AsInteger() => Value == null ? 0 : Convert.ToInt32(Value);

        public string AsString() => Value as string;

        public ElementId AsElementId() => Value as ElementId ?? ElementId.InvalidElementId;

        /// <summary>
        /// Revit rejects a change outside an open transaction, but this stub stores any value and
        /// always returns true.
        /// </summary>
        public bool Set(int v)
        {
            Value = v;
            return true;
        }

        public bool Set(string v)
        {
            Value = v;
            return true;
        }

        public ForgeTypeId GetUnitTypeId() => UnitTypeId;
    }

    public class Definition
    {
        private readonly ForgeTypeId groupTypeId;

        public Definition(string name, ForgeTypeId groupTypeId)
        {
            Name = name;
            this.groupTypeId = groupTypeId;
        }

        public string Name { get; }

        public ForgeTypeId GetGroupTypeId() => groupTypeId;
    }

    public class ForgeTypeId : IEquatable<ForgeTypeId>
    {
        public ForgeTypeId(string typeId)
        {
            TypeId = typeId;
        }

        public string TypeId { get; }

        public bool Equals(ForgeTypeId other) => other is not null && other.TypeId == TypeId;

        public override bool Equals(object obj) => Equals(obj as ForgeTypeId);

        public override int GetHashCode() => TypeId.GetHashCode();

        public static bool operator ==(ForgeTypeId a, ForgeTypeId b) => a is null ? b is null : a.Equals(b);

        public static bool operator !=(ForgeTypeId a, ForgeTypeId b) => !(a == b);
    }

    public static class GroupTypeId
    {
        public static ForgeTypeId Ifc { get; } = new ForgeTypeId("autodesk.parameter.group:ifc-1.0.0");
    }

    public static class SpecTypeId
    {
        public static ForgeTypeId Length { get; } = new ForgeTypeId("autodesk.spec.aec:length-2.0.0");
    }

    public static class UnitTypeId
    {
        public static ForgeTypeId Feet { get; } = new ForgeTypeId("autodesk.unit.unit:feetFractionalInches-1.0.1");

        public static ForgeTypeId Meters { get; } = new ForgeTypeId("autodesk.unit.unit:meters-1.0.1");

        public static ForgeTypeId Millimeters { get; } = new ForgeTypeId("autodesk.unit.unit:millimeters-1.0.1");
    }

    /// <summary>Converts between Revit's internal unit (the foot) and the display units.</summary>
    public static class UnitUtils
    {
        /// <summary>
        /// Revit converts between all its units, but this stub knows only metres and millimetres
        /// and treats any other unit id as feet. For example, 3.28084 ft to metres is 3.28084 / (1
        /// / 0.3048), about 1.0.
        /// </summary>
        private static double FeetPer(ForgeTypeId unit)
        {
            if (unit == UnitTypeId.Meters)
            {
                return 1 / 0.3048;
            }

            if (unit == UnitTypeId.Millimeters)
            {
                return 1 / 304.8;
            }

            return 1;
        }

        public static double ConvertFromInternalUnits(double value, ForgeTypeId unitTypeId) => value / FeetPer(unitTypeId);

        public static double ConvertToInternalUnits(double value, ForgeTypeId unitTypeId) => value * FeetPer(unitTypeId);
    }

    /// <summary>The document's display units: lengths in feet.</summary>
    public class Units : IDisposable
    {
        public ForgeTypeId LengthUnit { get; set; } = UnitTypeId.Feet;

        public void Dispose()
        {
        }
    }

    public static class UnitFormatUtils
    {
        /// <summary>
        /// specTypeId and forEditing are ignored, so every value is formatted as a length with up
        /// to three decimals; in feet, 10.5 gives 10.5', where Revit's feet-and-fractional-inches
        /// unit shows feet and inches.
        /// </summary>
        public static string Format(Units units, ForgeTypeId specTypeId, double value, bool forEditing)
        {
            var converted = UnitUtils.ConvertFromInternalUnits(value, units.LengthUnit);
            var suffix = units.LengthUnit == UnitTypeId.Meters ? " m" : units.LengthUnit == UnitTypeId.Millimeters ? " mm" : "'";
            return converted.ToString("0.###", System.Globalization.CultureInfo.CurrentCulture) + suffix;
        }
    }

    public class Category
    {
        private readonly HashSet<View> hiddenIn = new HashSet<View>();

        public Category(BuiltInCategory builtInCategory, string name, CategoryType categoryType = CategoryType.Model)
        {
            Id = new ElementId(builtInCategory);
            Name = name;
            CategoryType = categoryType;
        }

        public ElementId Id { get; }

        public string Name { get; }

        public CategoryType CategoryType { get; }

        public Category Parent { get; set; }

        public bool AllowsVisibilityControl { get; set; } = true;

        public bool get_AllowsVisibilityControl(View view) => AllowsVisibilityControl;

        public void set_Visible(View view, bool visible) => view.SetCategoryHidden(Id, !visible);
    }

    public class Categories : List<Category>
    {
    }

    public class CategorySet : List<Category>
    {
    }

    public class ElementSet : List<Element>
    {
    }

    public class Settings
    {
        public Categories Categories { get; } = new Categories();
    }

    public class Phase : Element
    {
    }

    public class PhaseArray : List<Phase>
    {
        public int Size => Count;
    }

    public class Level : Element
    {
        public double ProjectElevation { get; set; }
    }

    public class Family : Element
    {
        /// <summary>The names of the parameters each instance of the family has.</summary>
        public List<string> InstanceParameterNames { get; } = new List<string>();

        /// <summary>The family's types, added to the document when the family is loaded.</summary>
        public List<FamilySymbol> Symbols { get; } = new List<FamilySymbol>();

        public ISet<ElementId> GetFamilySymbolIds() => new HashSet<ElementId>(Symbols.Select(s => s.Id));
    }

    public class FamilySymbol : ElementType
    {
        public Family Family { get; set; }

        public bool IsActive { get; private set; }

        public void Activate() => IsActive = true;
    }

    public class FamilyInstance : Element
    {
        public FamilySymbol Symbol { get; set; }
    }

    public abstract class Location
    {
    }

    public class LocationPoint : Location
    {
        public LocationPoint(XYZ point)
        {
            Point = point;
        }

        public XYZ Point { get; set; }
    }

    public class Group : Element
    {
        public List<ElementId> MemberIds { get; } = new List<ElementId>();

        public IList<ElementId> GetMemberIds() => MemberIds;
    }

    public class ProjectLocation : Element
    {
        /// <summary>The project's shared position: where the internal origin sits and the angle to true north.</summary>
        public ProjectPosition Position { get; set; } = new ProjectPosition(0, 0, 0, 0);

        /// <summary>
        /// Revit computes the position at the given point, but this stub ignores the point and
        /// returns a copy of Position.
        /// </summary>
        public ProjectPosition GetProjectPosition(XYZ point) => new ProjectPosition(Position.EastWest, Position.NorthSouth, Position.Elevation, Position.Angle);
    }

    public class ProjectPosition
    {
        public ProjectPosition(double eastWest, double northSouth, double elevation, double angle)
        {
            EastWest = eastWest;
            NorthSouth = northSouth;
            Elevation = elevation;
            Angle = angle;
        }

        public double EastWest { get; set; }

        public double NorthSouth { get; set; }

        public double Elevation { get; set; }

        public double Angle { get; set; }
    }

    public class ModelPath
    {
        private readonly Guid projectGuid;
        private readonly Guid modelGuid;

        public ModelPath(string userVisiblePath, bool cloudPath = false, Guid projectGuid = default, Guid modelGuid = default)
        {
            UserVisiblePath = userVisiblePath;
            CloudPath = cloudPath;
            this.projectGuid = projectGuid;
            this.modelGuid = modelGuid;
        }

        public string UserVisiblePath { get; }

        public bool CloudPath { get; }

        public Guid GetProjectGUID() => projectGuid;

        public Guid GetModelGUID() => modelGuid;
    }

    public static class ModelPathUtils
    {
        public static ModelPath ConvertUserVisiblePathToModelPath(string strPath) => new ModelPath(strPath, strPath != null && strPath.StartsWith("Autodesk Docs://", StringComparison.OrdinalIgnoreCase));

        public static string ConvertModelPathToUserVisiblePath(ModelPath path) => path.UserVisiblePath;
    }

    public enum CheckoutStatus
    {
        OwnedByCurrentUser,
        OwnedByOtherUser,
        NotOwned,
    }

    public static class WorksharingUtils
    {
        /// <summary>The owners test documents record: element id to status; not owned otherwise.</summary>
        public static Dictionary<ElementId, CheckoutStatus> CheckoutStatuses { get; } = new Dictionary<ElementId, CheckoutStatus>();

        /// <summary>
        /// Revit reads the status from the document's worksharing data, but this stub ignores the
        /// document and uses one static dictionary, so entries outlive documents and tests until
        /// cleared.
        /// </summary>
        public static CheckoutStatus GetCheckoutStatus(Document document, ElementId elementId) =>
            CheckoutStatuses.TryGetValue(elementId, out var status) ? status : CheckoutStatus.NotOwned;
    }

    public class OpenOptions
    {
        public bool AllowOpeningLocalByWrongUser { get; set; }
    }

    public class ReloadLatestOptions
    {
    }

    internal static class BlankPng
    {
        /// <summary>A white square PNG of the given size (8-bit greyscale, stored deflate blocks).</summary>
        public static byte[] Create(int size)
        {
            var raw = new List<byte>();
            for (var y = 0; y < size; y++)
            {
                raw.Add(0);
                raw.AddRange(Enumerable.Repeat((byte)255, size));
            }

            var zlib = new List<byte> { 0x78, 0x01 };
            var data = raw.ToArray();
            for (var offset = 0; offset < data.Length || offset == 0; offset += 65535)
            {
                var length = Math.Min(65535, data.Length - offset);
                zlib.Add((byte)(offset + length >= data.Length ? 1 : 0));
                zlib.AddRange(new[] { (byte)length, (byte)(length >> 8), (byte)~length, (byte)(~length >> 8) });
                zlib.AddRange(data.Skip(offset).Take(length));
            }

            uint a = 1, b = 0;
            foreach (var d in data)
            {
                a = (a + d) % 65521;
                b = (b + a) % 65521;
            }

            zlib.AddRange(BigEndian((b << 16) | a));

            var png = new List<byte> { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            png.AddRange(Chunk("IHDR", BigEndian((uint)size).Concat(BigEndian((uint)size)).Concat(new byte[] { 8, 0, 0, 0, 0 }).ToArray()));
            png.AddRange(Chunk("IDAT", zlib.ToArray()));
            png.AddRange(Chunk("IEND", new byte[0]));
            return png.ToArray();
        }

        private static IEnumerable<byte> BigEndian(uint v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };

        private static IEnumerable<byte> Chunk(string type, byte[] data)
        {
            var typeAndData = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            var crc = 0xFFFFFFFFu;
            foreach (var d in typeAndData)
            {
                crc ^= d;
                for (var k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
                }
            }

            return BigEndian((uint)data.Length).Concat(typeAndData).Concat(BigEndian(~crc));
        }
    }
}
