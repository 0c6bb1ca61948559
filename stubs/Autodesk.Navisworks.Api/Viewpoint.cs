// Stand-in for the Navisworks API's viewpoints, saved items, comments, views and overlay graphics (not served here): plain objects whose camera geometry computes for real.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Navisworks.Api.Interop;

namespace Autodesk.Navisworks.Api
{
    public enum ViewpointProjection { Perspective, Orthographic }

    public enum ViewpointRenderStyle { FullRender, Shaded, Wireframe, Hidden, Monochrome }

    public enum ClipPlaneSetMode { Planes, Box }

    public class ClipPlane
    {
        public bool Enabled { get; set; }
        public Vector3D Normal { get; set; } = new Vector3D(0, 0, 1);
        public Point3D Origin { get; set; } = new Point3D();
        public double Distance => Normal.Length == 0 ? 0 : (Origin.X * Normal.X + Origin.Y * Normal.Y + Origin.Z * Normal.Z) / Normal.Length;
    }

    public class ClipPlaneSet
    {
        private readonly ClipPlane[] planes = Enumerable.Range(0, 6).Select(_ => new ClipPlane()).ToArray();
        private BoundingBox3D box = new BoundingBox3D();
        private Rotation3D rotation = new Rotation3D();

        public ClipPlaneSetMode Mode { get; set; }
        public bool Enabled { get; set; }
        public bool Linked { get; set; }

        public ClipPlane Get(int index) => planes[index];

        public void SetOrientedBox(BoundingBox3D box, Rotation3D rotation)
        {
            this.box = new BoundingBox3D(box.Min, box.Max);
            this.rotation = new Rotation3D(rotation.A, rotation.B, rotation.C, rotation.D);
            Mode = ClipPlaneSetMode.Box;
        }

        /// <summary>Writes the section box (in its own rotated frame) and its rotation into the given objects.</summary>
        public void GetOrientedBox(BoundingBox3D box, Rotation3D rotation)
        {
            box.Set(this.box.Min, this.box.Max);
            rotation.Set(this.rotation.A, this.rotation.B, this.rotation.C, this.rotation.D);
        }

        internal ClipPlaneSet CreateCopy()
        {
            var copy = new ClipPlaneSet { Mode = Mode, Enabled = Enabled, Linked = Linked };
            copy.SetOrientedBox(box, rotation);
            copy.Mode = Mode;
            for (var i = 0; i < planes.Length; i++)
                copy.planes[i] = new ClipPlane { Enabled = planes[i].Enabled, Normal = planes[i].Normal, Origin = planes[i].Origin };
            return copy;
        }
    }

    /// <summary>A camera: the position, the rotation from the camera frame (looking down -Z, up +Y) to the world, and the field.</summary>
    public class Viewpoint : NativeHandle
    {
        private double focalDistance;

        public ViewpointProjection Projection { get; set; }
        public Point3D Position { get; set; } = new Point3D();
        public Rotation3D Rotation { get; set; } = new Rotation3D();
        public ViewpointRenderStyle RenderStyle { get; set; } = ViewpointRenderStyle.Shaded;

        /// <summary>The vertical field of view in radians (perspective) or the view height (orthographic).</summary>
        public double HeightField { get; set; } = Math.PI / 4;

        public double AspectRatio { get; set; } = 4.0 / 3;
        public bool HasFocalDistance { get; private set; }

        public double FocalDistance
        {
            get => focalDistance;
            set { focalDistance = value; HasFocalDistance = true; }
        }

        public double VerticalExtentAtFocalDistance =>
            Projection == ViewpointProjection.Orthographic ? HeightField : 2 * FocalDistance * Math.Tan(HeightField / 2);

        public double HorizontalExtentAtFocalDistance => VerticalExtentAtFocalDistance * AspectRatio;

        public ClipPlaneSet ClipPlanes { get; private set; } = new ClipPlaneSet();

        public ClipPlaneSet InternalClipPlanes => ClipPlanes;

        public LcNvViewPoint InternalViewpoint { get; } = new LcNvViewPoint();

        public void SetExtentsAtFocalDistance(double width, double height)
        {
            AspectRatio = width / height;
            HeightField = Projection == ViewpointProjection.Orthographic ? height : 2 * Math.Atan(height / 2 / (HasFocalDistance ? FocalDistance : 1));
        }

        /// <summary>Turns the camera to look at the point, keeping the world Z axis up.</summary>
        public void PointAt(Point3D p)
        {
            var direction = (p - Position).Normalize();
            if (direction.Length == 0) return;
            FocalDistance = (p - Position).Length;
            Rotation = LookRotation(direction, Math.Abs(direction.Z) > 0.999 ? new Vector3D(0, 1, 0) : new Vector3D(0, 0, 1));
        }

        /// <summary>Rolls the camera about its view direction so that its up vector lies towards the given one.</summary>
        public void AlignUp(Vector3D up)
        {
            var forward = new Vector3D(0, 0, -1).Multiply(new Matrix3(Rotation));
            Rotation = LookRotation(forward, up);
        }

        public Viewpoint CreateCopy()
        {
            var copy = (Viewpoint)MemberwiseClone();
            copy.ClipPlanes = ClipPlanes.CreateCopy();
            return copy;
        }

        private static Rotation3D LookRotation(Vector3D forward, Vector3D up)
        {
            var z = forward.Negate().Normalize();
            var x = Cross(up, z).Normalize();
            var y = Cross(z, x);
            // Columns x, y, z form the rotation matrix; convert it to a quaternion.
            double m00 = x.X, m11 = y.Y, m22 = z.Z, trace = m00 + m11 + m22;
            double qw, qx, qy, qz;
            if (trace > 0)
            {
                var s = Math.Sqrt(trace + 1) * 2;
                qw = s / 4; qx = (y.Z - z.Y) / s; qy = (z.X - x.Z) / s; qz = (x.Y - y.X) / s;
            }
            else if (m00 > m11 && m00 > m22)
            {
                var s = Math.Sqrt(1 + m00 - m11 - m22) * 2;
                qw = (y.Z - z.Y) / s; qx = s / 4; qy = (y.X + x.Y) / s; qz = (z.X + x.Z) / s;
            }
            else if (m11 > m22)
            {
                var s = Math.Sqrt(1 + m11 - m00 - m22) * 2;
                qw = (z.X - x.Z) / s; qx = (y.X + x.Y) / s; qy = s / 4; qz = (z.Y + y.Z) / s;
            }
            else
            {
                var s = Math.Sqrt(1 + m22 - m00 - m11) * 2;
                qw = (x.Y - y.X) / s; qx = (z.X + x.Z) / s; qy = (z.Y + y.Z) / s; qz = s / 4;
            }
            return new Rotation3D(qx, qy, qz, qw);
        }

        private static Vector3D Cross(Vector3D a, Vector3D b) => new Vector3D(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
    }

    public enum CommentStatus { New, Active, Approved, Resolved }

    public class Comment : NativeHandle
    {
        public Comment(string body, CommentStatus status) { Body = body; Status = status; }

        public string Body { get; }
        public CommentStatus Status { get; }
        public CommentAuthor Author { get; set; }
        public int Id { get; set; }
        public DateTime? CreationDate { get; set; }
    }

    public class CommentAuthor
    {
        public string DisplayName { get; set; }

        public override string ToString() => DisplayName;
    }

    public class CommentCollection : List<Comment>
    {
        public CommentCollection() { }

        public CommentCollection(IEnumerable<Comment> comments) : base(comments) { }
    }

    public class SavedItem : NativeHandle
    {
        public string DisplayName { get; set; }
        public Guid Guid { get; set; }
        public GroupItem Parent { get; internal set; }
        public CommentCollection Comments { get; private set; } = new CommentCollection();

        public virtual SavedItem CreateCopy()
        {
            var copy = (SavedItem)MemberwiseClone();
            copy.Parent = null;
            copy.Comments = new CommentCollection(Comments);
            return copy;
        }
    }

    public class SavedItemCollection : List<SavedItem>
    {
        private readonly GroupItem owner;

        internal SavedItemCollection(GroupItem owner) { this.owner = owner; }

        public new void Add(SavedItem item)
        {
            item.Parent = owner;
            base.Add(item);
        }

        public new bool Remove(SavedItem item)
        {
            item.Parent = null;
            return base.Remove(item);
        }
    }

    public class GroupItem : SavedItem
    {
        public GroupItem() { Children = new SavedItemCollection(this); }

        public SavedItemCollection Children { get; private set; }

        public override SavedItem CreateCopy()
        {
            var copy = (GroupItem)base.CreateCopy();
            copy.Children = new SavedItemCollection(copy);
            foreach (var child in Children)
                copy.Children.Add(child.CreateCopy());
            return copy;
        }
    }

    public class FolderItem : GroupItem
    {
    }

    public class SavedViewpoint : SavedItem
    {
        public SavedViewpoint(Viewpoint viewpoint) { Viewpoint = viewpoint; }

        public Viewpoint Viewpoint { get; set; }
    }

    public enum ViewRedrawRequests { All = 0, Render = 1, Overlay = 2, OverlayRender = 3 }

    [Flags]
    public enum KeyModifiers { None = 0, Shift = 1, Ctrl = 2, Alt = 4 }

    public class ProjectPointResult
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Depth { get; set; }
    }

    public class PickItemResult
    {
        public Point3D Point { get; set; }
        public ModelItem ModelItem { get; set; }
    }

    /// <summary>The document's view: a window of <see cref="Width"/> x <see cref="Height"/> pixels showing the current viewpoint.</summary>
    public class View : NativeHandle
    {
        private readonly Document document;

        internal View(Document document) { this.document = document; }

        public int Width { get; set; } = 800;
        public int Height { get; set; } = 600;

        /// <summary>The redlines drawn on the view, as the host's JSON.</summary>
        public string Redlines { get; set; }

        public List<ViewRedrawRequests> RedrawRequests { get; } = new List<ViewRedrawRequests>();

        private string clippingPlanes;

        /// <summary>
        /// The request is only appended to RedrawRequests and nothing is redrawn, unlike
        /// Navisworks, which redraws the view later.
        /// </summary>
        public void RequestDelayedRedraw(ViewRedrawRequests requests) => RedrawRequests.Add(requests);

        /// <summary>
        /// The JSON is only kept for GetClippingPlanes. It is neither parsed nor applied to the
        /// viewpoint's ClipPlanes, unlike Navisworks, which sets the view's clipping planes from
        /// it.
        /// </summary>
        public void SetClippingPlanes(string json) => clippingPlanes = json;

        public string GetClippingPlanes() => clippingPlanes;

        public string GetRedlines() => Redlines;

        /// <summary>Projects a world point into window pixels (origin bottom left); null when it lies behind the camera.</summary>
        public ProjectPointResult ProjectPoint(Point3D p, bool InTarget, bool IsReportedInOpenGLWorldCoordinate)
        {
            var vp = document.CurrentViewpoint.Value;
            var local = (p - vp.Position).Multiply(new Matrix3(vp.Rotation.Invert()));
            if (local.Z >= 0) return null;
            var halfHeight = vp.Projection == ViewpointProjection.Orthographic ? vp.HeightField / 2 : -local.Z * Math.Tan(vp.HeightField / 2);
            var halfWidth = halfHeight * Width / Height;
            return new ProjectPointResult
            {
                X = (local.X / halfWidth + 1) * Width / 2,
                Y = (local.Y / halfHeight + 1) * Height / 2,
                Depth = -local.Z
            };
        }

        /// <summary>The nearest visible item whose extent the ray through the pixel hits, and the hit point; null when none.</summary>
        public PickItemResult PickItemFromPoint(int x, int y)
        {
            var vp = document.CurrentViewpoint.Value;
            var tan = Math.Tan(vp.HeightField / 2);
            var dir = new Vector3D((2.0 * x / Width - 1) * tan * Width / Height, (2.0 * y / Height - 1) * tan, -1).Multiply(new Matrix3(vp.Rotation)).Normalize();
            PickItemResult best = null;
            var bestT = double.MaxValue;
            foreach (var item in document.Models.SelectMany(m => new[] { m.RootItem }.Concat(m.RootItem.Descendants)))
            {
                if (item.Geometry == null || item.Geometry.IsEmpty || item.AncestorsAndSelf.Any(a => a.IsHidden)) continue;
                double tMin = 0, tMax = double.MaxValue;
                var o = new[] { vp.Position.X, vp.Position.Y, vp.Position.Z };
                var d = new[] { dir.X, dir.Y, dir.Z };
                var lo = new[] { item.Geometry.Min.X, item.Geometry.Min.Y, item.Geometry.Min.Z };
                var hi = new[] { item.Geometry.Max.X, item.Geometry.Max.Y, item.Geometry.Max.Z };
                for (var i = 0; i < 3 && tMin <= tMax; i++)
                {
                    var t1 = (lo[i] - o[i]) / d[i];
                    var t2 = (hi[i] - o[i]) / d[i];
                    tMin = Math.Max(tMin, Math.Min(t1, t2));
                    tMax = Math.Min(tMax, Math.Max(t1, t2));
                }
                if (tMin <= tMax && tMin < bestT)
                {
                    bestT = tMin;
                    best = new PickItemResult { ModelItem = item, Point = vp.Position.Add(new Vector3D(dir.X * tMin, dir.Y * tMin, dir.Z * tMin)) };
                }
            }
            return best;
        }
    }

    public class TextFontInfo
    {
        public TextFontInfo(string name, int pointSize, int weight, bool italic, bool underline)
        {
            Name = name; PointSize = pointSize; Weight = weight; Italic = italic; Underline = underline;
        }

        public string Name { get; }
        public int PointSize { get; }
        public int Weight { get; }
        public bool Italic { get; }
        public bool Underline { get; }
    }

    /// <summary>The overlay drawing surface: each primitive drawn is recorded in <see cref="Drawn"/>.</summary>
    public class Graphics
    {
        public int WindowWidth { get; set; } = 800;
        public int WindowHeight { get; set; } = 600;
        public List<string> Drawn { get; } = new List<string>();

        /// <summary>
        /// Color and LineWidth ignore their arguments here and leave no trace in Drawn, whereas
        /// Navisworks sets the colour, alpha and line width for the primitives drawn after them.
        /// </summary>
        public void Color(Color color, double alpha) { }

        public void LineWidth(double width) { }

        /// <summary>
        /// Each primitive only appends a short text to Drawn and nothing is painted. Arguments left
        /// out of that text, such as the fill flags, are ignored. Navisworks draws these primitives
        /// into the view's overlay.
        /// </summary>
        public void Circle(Point2D center, int radius, bool shouldFill) => Drawn.Add($"Circle {center.X},{center.Y} r{radius}");

        public void Arc(Point2D center, Point2D start, Point2D end, bool shouldFill) => Drawn.Add($"Arc {center.X},{center.Y}");

        public void Triangle(Point2D a, Point2D b, Point2D c, bool shouldFill) => Drawn.Add($"Triangle {a.X},{a.Y}");

        public void Rectangle(Point2D a, Point2D b, bool shouldFill) => Drawn.Add($"Rectangle {a.X},{a.Y} {b.X},{b.Y}");

        public void Bitmap(int id, Point2D position, uint width, uint height, int mode) => Drawn.Add($"Bitmap {id} {position.X},{position.Y}");

        public void Text2D(TextFontInfo font, string text, Point2D position, int x, int y) => Drawn.Add($"Text {text}");
    }
}
