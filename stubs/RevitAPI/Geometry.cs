// Stand-in for the Revit API's geometry (Autodesk.Revit.DB, RevitAPI.dll; not served here): points, vectors, transforms, boxes and planes, computed for real.
using System;

namespace Autodesk.Revit.DB
{
    public class XYZ
    {
        public XYZ()
        {
        }

        public XYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }

        public double Y { get; }

        public double Z { get; }

        public static XYZ Zero => new XYZ();

        public static XYZ BasisX => new XYZ(1, 0, 0);

        public static XYZ BasisY => new XYZ(0, 1, 0);

        public static XYZ BasisZ => new XYZ(0, 0, 1);

        public double GetLength() => Math.Sqrt(DotProduct(this));

        public XYZ Add(XYZ s) => new XYZ(X + s.X, Y + s.Y, Z + s.Z);

        public XYZ Subtract(XYZ s) => new XYZ(X - s.X, Y - s.Y, Z - s.Z);

        public XYZ Multiply(double v) => new XYZ(X * v, Y * v, Z * v);

        public XYZ Divide(double v) => new XYZ(X / v, Y / v, Z / v);

        public XYZ Negate() => new XYZ(-X, -Y, -Z);

        public XYZ Normalize()
        {
            var length = GetLength();
            return length == 0 ? new XYZ() : Divide(length);
        }

        public double DotProduct(XYZ s) => X * s.X + Y * s.Y + Z * s.Z;

        public XYZ CrossProduct(XYZ s) => new XYZ(Y * s.Z - Z * s.Y, Z * s.X - X * s.Z, X * s.Y - Y * s.X);

        public double DistanceTo(XYZ s) => Subtract(s).GetLength();

        public double AngleTo(XYZ s)
        {
            var cos = DotProduct(s) / (GetLength() * s.GetLength());
            return Math.Acos(Math.Max(-1, Math.Min(1, cos)));
        }

        public static XYZ operator +(XYZ a, XYZ b) => a.Add(b);

        public static XYZ operator -(XYZ a, XYZ b) => a.Subtract(b);

        public static XYZ operator -(XYZ a) => a.Negate();

        public static XYZ operator *(XYZ a, double v) => a.Multiply(v);

        public static XYZ operator *(double v, XYZ a) => a.Multiply(v);

        public static XYZ operator /(XYZ a, double v) => a.Divide(v);

        public override string ToString() => $"({X}, {Y}, {Z})";
    }

    public class UV
    {
        public UV()
        {
        }

        public UV(double u, double v)
        {
            U = u;
            V = v;
        }

        public double U { get; }

        public double V { get; }

        public static UV operator +(UV a, UV b) => new UV(a.U + b.U, a.V + b.V);

        public static UV operator *(UV a, double v) => new UV(a.U * v, a.V * v);

        public static UV operator /(UV a, double v) => new UV(a.U / v, a.V / v);
    }

    /// <summary>A rigid transform: three basis vectors (the columns) and an origin.</summary>
    public class Transform
    {
        public Transform(Transform source)
        {
            BasisX = source.BasisX;
            BasisY = source.BasisY;
            BasisZ = source.BasisZ;
            Origin = source.Origin;
        }

        private Transform()
        {
        }

        public static Transform Identity => new Transform { BasisX = XYZ.BasisX, BasisY = XYZ.BasisY, BasisZ = XYZ.BasisZ, Origin = XYZ.Zero };

        public XYZ BasisX { get; set; }

        public XYZ BasisY { get; set; }

        public XYZ BasisZ { get; set; }

        public XYZ Origin { get; set; }

        public static Transform CreateTranslation(XYZ v)
        {
            var t = Identity;
            t.Origin = v;
            return t;
        }

        /// <summary>Rotation about an axis through the origin, by an angle in radians (right-hand rule).</summary>
        public static Transform CreateRotation(XYZ axis, double angle)
        {
            var a = axis.Normalize();
            double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c;
            XYZ Column(XYZ e) => e * c + a.CrossProduct(e) * s + a * (a.DotProduct(e) * t);
            return new Transform { BasisX = Column(XYZ.BasisX), BasisY = Column(XYZ.BasisY), BasisZ = Column(XYZ.BasisZ), Origin = XYZ.Zero };
        }

        public XYZ OfVector(XYZ v) => BasisX * v.X + BasisY * v.Y + BasisZ * v.Z;

        public XYZ OfPoint(XYZ p) => OfVector(p) + Origin;

        public Transform Multiply(Transform right) => new Transform
        {
            BasisX = OfVector(right.BasisX),
            BasisY = OfVector(right.BasisY),
            BasisZ = OfVector(right.BasisZ),
            Origin = OfPoint(right.Origin),
        };

        public static Transform operator *(Transform left, Transform right) => left.Multiply(right);

        /// <summary>The inverse of the 3x3 part (by its adjugate) and the origin carried back.</summary>
        public Transform Inverse
        {
            get
            {
                XYZ c0 = BasisX, c1 = BasisY, c2 = BasisZ;
                var det = c0.DotProduct(c1.CrossProduct(c2));
                // The rows of the inverse are the cross products of the columns divided by the determinant.
                var r0 = c1.CrossProduct(c2) / det;
                var r1 = c2.CrossProduct(c0) / det;
                var r2 = c0.CrossProduct(c1) / det;
                var inverse = new Transform
                {
                    BasisX = new XYZ(r0.X, r1.X, r2.X),
                    BasisY = new XYZ(r0.Y, r1.Y, r2.Y),
                    BasisZ = new XYZ(r0.Z, r1.Z, r2.Z),
                    Origin = XYZ.Zero,
                };
                inverse.Origin = inverse.OfVector(Origin).Negate();
                return inverse;
            }
        }
    }

    public class BoundingBoxXYZ
    {
        public XYZ Min { get; set; } = XYZ.Zero;

        public XYZ Max { get; set; } = XYZ.Zero;

        public Transform Transform { get; set; } = Transform.Identity;

        public bool Enabled { get; set; } = true;
    }

    public class BoundingBoxUV
    {
        public BoundingBoxUV()
        {
        }

        public BoundingBoxUV(double minU, double minV, double maxU, double maxV)
        {
            Min = new UV(minU, minV);
            Max = new UV(maxU, maxV);
        }

        public UV Min { get; set; } = new UV();

        public UV Max { get; set; } = new UV();
    }

    public class Outline
    {
        public Outline(XYZ min, XYZ max)
        {
            MinimumPoint = min;
            MaximumPoint = max;
        }

        public XYZ MinimumPoint { get; set; }

        public XYZ MaximumPoint { get; set; }

        public double GetDiagonalLength() => MinimumPoint.DistanceTo(MaximumPoint);
    }

    public class Plane
    {
        private Plane(XYZ normal, XYZ origin)
        {
            Normal = normal.Normalize();
            Origin = origin;
        }

        public XYZ Normal { get; }

        public XYZ Origin { get; }

        public static Plane CreateByNormalAndOrigin(XYZ normal, XYZ origin) => new Plane(normal, origin);
    }
}
