// Stand-in for the Navisworks API's geometry (not served here): points, vectors, rotations (quaternions), matrices, boxes and colours, computed for real.
using System;

namespace Autodesk.Navisworks.Api
{
    public class NativeHandle : IDisposable
    {
        public bool IsDisposed { get; private set; }

        /// <summary>
        /// Dispose only sets IsDisposed and frees nothing, whereas in Navisworks it releases the
        /// native object that the handle wraps.
        /// </summary>
        public void Dispose() => IsDisposed = true;
    }

    public class Point2D : NativeHandle
    {
        public Point2D(double x, double y) { X = x; Y = y; }

        public Point2D(Point2D data) : this(data.X, data.Y) { }

        public Point2D ToData() => new Point2D(X, Y);

        public double X { get; }
        public double Y { get; }
    }

    public class Point3D : NativeHandle
    {
        public Point3D() { }

        public Point3D(double x, double y, double z) { X = x; Y = y; Z = z; }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public Vector3D ToVector3D() => new Vector3D(X, Y, Z);

        public Point3D Add(Vector3D v) => new Point3D(X + v.X, Y + v.Y, Z + v.Z);

        public Point3D Subtract(Vector3D v) => new Point3D(X - v.X, Y - v.Y, Z - v.Z);

        public static Vector3D operator -(Point3D a, Point3D b) => new Vector3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
    }

    public class Vector3D : NativeHandle
    {
        public Vector3D(double x, double y, double z) { X = x; Y = y; Z = z; }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);

        public Vector3D Normalize() => Length == 0 ? this : Divide(Length);

        public Vector3D Negate() => new Vector3D(-X, -Y, -Z);

        public Vector3D Divide(double d) => new Vector3D(X / d, Y / d, Z / d);

        public Vector3D Multiply(Matrix3 m) => new Vector3D(
            m.M[0, 0] * X + m.M[0, 1] * Y + m.M[0, 2] * Z,
            m.M[1, 0] * X + m.M[1, 1] * Y + m.M[1, 2] * Z,
            m.M[2, 0] * X + m.M[2, 1] * Y + m.M[2, 2] * Z);

        public Point3D ToPoint3D() => new Point3D(X, Y, Z);
    }

    /// <summary>A rotation as the quaternion (A, B, C) + D.</summary>
    public class Rotation3D : NativeHandle
    {
        public Rotation3D() : this(0, 0, 0, 1) { }

        public Rotation3D(double a, double b, double c, double d) { A = a; B = b; C = c; D = d; }

        public static Rotation3D Identity => new Rotation3D();

        public double A { get; private set; }
        public double B { get; private set; }
        public double C { get; private set; }
        public double D { get; private set; }

        public Rotation3D Invert()
        {
            var n = A * A + B * B + C * C + D * D;
            return new Rotation3D(-A / n, -B / n, -C / n, D / n);
        }

        public void Normalize()
        {
            var n = Math.Sqrt(A * A + B * B + C * C + D * D);
            if (n == 0) return;
            Set(A / n, B / n, C / n, D / n);
        }

        public EulerAngleResult ToEulerAngles() => new EulerAngleResult(
            Math.Atan2(2 * (D * A + B * C), 1 - 2 * (A * A + B * B)),
            Math.Asin(Math.Max(-1, Math.Min(1, 2 * (D * B - C * A)))),
            Math.Atan2(2 * (D * C + A * B), 1 - 2 * (B * B + C * C)));

        internal void Set(double a, double b, double c, double d) { A = a; B = b; C = c; D = d; }
    }

    public class EulerAngleResult
    {
        public EulerAngleResult(double x, double y, double z) { X = x; Y = y; Z = z; }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }
    }

    public class Matrix3 : NativeHandle
    {
        internal readonly double[,] M;

        public Matrix3(Rotation3D r)
        {
            double x = r.A, y = r.B, z = r.C, w = r.D;
            M = new[,]
            {
                { 1 - 2 * (y * y + z * z), 2 * (x * y - z * w), 2 * (x * z + y * w) },
                { 2 * (x * y + z * w), 1 - 2 * (x * x + z * z), 2 * (y * z - x * w) },
                { 2 * (x * z - y * w), 2 * (y * z + x * w), 1 - 2 * (x * x + y * y) },
            };
        }
    }

    public class BoundingBox3D : NativeHandle
    {
        public BoundingBox3D() { IsEmpty = true; }

        public BoundingBox3D(Point3D min, Point3D max) { Set(min, max); }

        public static BoundingBox3D Empty => new BoundingBox3D();

        public bool IsEmpty { get; private set; }
        public Point3D Min { get; private set; } = new Point3D();
        public Point3D Max { get; private set; } = new Point3D();
        public Point3D Center => new Point3D((Min.X + Max.X) / 2, (Min.Y + Max.Y) / 2, (Min.Z + Max.Z) / 2);
        public Vector3D Size => Max - Min;

        public bool Contains(Point3D p) => !IsEmpty && p.X >= Min.X && p.X <= Max.X && p.Y >= Min.Y && p.Y <= Max.Y && p.Z >= Min.Z && p.Z <= Max.Z;

        public BoundingBox3D Extend(Point3D p) => IsEmpty ? new BoundingBox3D(p, p) : new BoundingBox3D(
            new Point3D(Math.Min(Min.X, p.X), Math.Min(Min.Y, p.Y), Math.Min(Min.Z, p.Z)),
            new Point3D(Math.Max(Max.X, p.X), Math.Max(Max.Y, p.Y), Math.Max(Max.Z, p.Z)));

        internal BoundingBox3D Extend(BoundingBox3D box) => box == null || box.IsEmpty ? this : Extend(box.Min).Extend(box.Max);

        internal void Set(Point3D min, Point3D max) { Min = min; Max = max; IsEmpty = false; }
    }

    public class Transform3D : NativeHandle
    {
        public Vector3D Translation { get; private set; }

        public static Transform3D CreateTranslation(Vector3D translation) => new Transform3D { Translation = translation };
    }

    public class Color : NativeHandle
    {
        public Color(double r, double g, double b) { R = r; G = g; B = b; }

        public double R { get; }
        public double G { get; }
        public double B { get; }

        public static Color White => new Color(1, 1, 1);
        public static Color Black => new Color(0, 0, 0);
    }

    public enum Units { Meters, Centimeters, Millimeters, Feet, Inches, Yards, Kilometers, Miles, Micrometers, Mils }
}
