// Stand-in for AutoCAD's geometry (Autodesk.AutoCAD.Geometry, AcDbMgd; not served here): points, vectors and 4x4 affine matrices, computed for real.
using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Geometry
{
    public struct Point2d
    {
        public Point2d(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }

        public double Y { get; }
    }

    public struct Point3d : IEquatable<Point3d>
    {
        public Point3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static Point3d Origin => new Point3d(0, 0, 0);

        public double X { get; }

        public double Y { get; }

        public double Z { get; }

        public Point3d TransformBy(Matrix3d m) => m.Apply(X, Y, Z, 1).ToPoint();

        public Vector3d GetVectorTo(Point3d p) => p - this;

        public Point3d Subtract(Vector3d v) => this - v;

        public static Point3d operator +(Point3d a, Vector3d b) => new Point3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);

        public static Point3d operator -(Point3d a, Vector3d b) => new Point3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);

        public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);

        public static Point3d operator *(Point3d a, double f) => new Point3d(a.X * f, a.Y * f, a.Z * f);

        public static Point3d operator /(Point3d a, double f) => new Point3d(a.X / f, a.Y / f, a.Z / f);

        public static bool operator ==(Point3d a, Point3d b) => a.Equals(b);

        public static bool operator !=(Point3d a, Point3d b) => !a.Equals(b);

        public bool Equals(Point3d other) => X == other.X && Y == other.Y && Z == other.Z;

        public override bool Equals(object obj) => obj is Point3d p && Equals(p);

        public override int GetHashCode() => (X, Y, Z).GetHashCode();

        public override string ToString() => $"({X},{Y},{Z})";
    }

    public struct Vector3d : IEquatable<Vector3d>
    {
        public Vector3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static Vector3d XAxis => new Vector3d(1, 0, 0);

        public static Vector3d YAxis => new Vector3d(0, 1, 0);

        public static Vector3d ZAxis => new Vector3d(0, 0, 1);

        public double X { get; }

        public double Y { get; }

        public double Z { get; }

        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);

        public Vector3d Add(Vector3d v) => new Vector3d(X + v.X, Y + v.Y, Z + v.Z);

        public Vector3d Negate() => new Vector3d(-X, -Y, -Z);

        public Vector3d MultiplyBy(double f) => new Vector3d(X * f, Y * f, Z * f);

        public Vector3d CrossProduct(Vector3d v) => new Vector3d(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);

        public double DotProduct(Vector3d v) => X * v.X + Y * v.Y + Z * v.Z;

        /// <summary>The unit vector; the zero vector stays zero.</summary>
        public Vector3d GetNormal()
        {
            var length = Length;
            return length == 0 ? this : this / length;
        }

        public Vector3d TransformBy(Matrix3d m) => m.Apply(X, Y, Z, 0).ToVector();

        public static Vector3d operator /(Vector3d v, double f) => new Vector3d(v.X / f, v.Y / f, v.Z / f);

        public static bool operator ==(Vector3d a, Vector3d b) => a.Equals(b);

        public static bool operator !=(Vector3d a, Vector3d b) => !a.Equals(b);

        public bool Equals(Vector3d other) => X == other.X && Y == other.Y && Z == other.Z;

        public override bool Equals(object obj) => obj is Vector3d v && Equals(v);

        public override int GetHashCode() => (X, Y, Z).GetHashCode();

        public override string ToString() => $"({X},{Y},{Z})";
    }

    /// <summary>
    /// A 4x4 affine matrix (row-major) applied to column vectors: <c>a * b</c> applies <c>b</c> first.
    /// </summary>
    public struct Matrix3d
    {
        private readonly double[] m;

        /// <summary>
        /// This stub keeps the array constructor private, whereas AutoCAD's Matrix3d has a public
        /// constructor that takes a sixteen-element array.
        /// </summary>
        private Matrix3d(double[] m)
        {
            this.m = m;
        }

        public static Matrix3d Identity => new Matrix3d(new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 });

        /// <summary>
        /// A default Matrix3d has a null array and acts here as the identity, because every read
        /// goes through Values; in AutoCAD a default Matrix3d holds sixteen zeros.
        /// </summary>
        private double[] Values => m ?? Identity.m;

        public static Matrix3d Displacement(Vector3d v) =>
            new Matrix3d(new double[] { 1, 0, 0, v.X, 0, 1, 0, v.Y, 0, 0, 1, v.Z, 0, 0, 0, 1 });

        /// <summary>
        /// Maps the coordinates of the plane through the origin with this normal to world coordinates, the plane's
        /// axes chosen by the arbitrary axis rule of drawing files.
        /// </summary>
        public static Matrix3d PlaneToWorld(Vector3d normal)
        {
            var n = normal.GetNormal();
            var ax = (Math.Abs(n.X) < 1.0 / 64 && Math.Abs(n.Y) < 1.0 / 64 ? Vector3d.YAxis : Vector3d.ZAxis).CrossProduct(n).GetNormal();
            var ay = n.CrossProduct(ax).GetNormal();
            return new Matrix3d(new double[] { ax.X, ay.X, n.X, 0, ax.Y, ay.Y, n.Y, 0, ax.Z, ay.Z, n.Z, 0, 0, 0, 0, 1 });
        }

        /// <summary>Rotation by <paramref name="angle"/> radians about the axis through <paramref name="center"/>.</summary>
        public static Matrix3d Rotation(double angle, Vector3d axis, Point3d center)
        {
            var u = axis.GetNormal();
            double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c;
            var r = new Matrix3d(new double[]
            {
                t * u.X * u.X + c, t * u.X * u.Y - s * u.Z, t * u.X * u.Z + s * u.Y, 0,
                t * u.X * u.Y + s * u.Z, t * u.Y * u.Y + c, t * u.Y * u.Z - s * u.X, 0,
                t * u.X * u.Z - s * u.Y, t * u.Y * u.Z + s * u.X, t * u.Z * u.Z + c, 0,
                0, 0, 0, 1,
            });
            var toCenter = center - Point3d.Origin;
            return Displacement(toCenter) * r * Displacement(toCenter.Negate());
        }

        public static Matrix3d operator *(Matrix3d a, Matrix3d b)
        {
            double[] x = a.Values, y = b.Values, r = new double[16];
            for (var i = 0; i < 4; i++)
            {
                for (var j = 0; j < 4; j++)
                {
                    for (var k = 0; k < 4; k++)
                    {
                        r[i * 4 + j] += x[i * 4 + k] * y[k * 4 + j];
                    }
                }
            }

            return new Matrix3d(r);
        }

        public Matrix3d Inverse()
        {
            // Gauss-Jordan elimination with partial pivoting on [M | I].
            var a = (double[])Values.Clone();
            var inv = (double[])Identity.m.Clone();
            for (var col = 0; col < 4; col++)
            {
                var pivot = col;
                for (var row = col + 1; row < 4; row++)
                {
                    if (Math.Abs(a[row * 4 + col]) > Math.Abs(a[pivot * 4 + col]))
                    {
                        pivot = row;
                    }
                }

                if (Math.Abs(a[pivot * 4 + col]) < 1e-12)
                {
                    throw new InvalidOperationException("The matrix is singular.");
                }

                for (var k = 0; k < 4; k++)
                {
                    (a[col * 4 + k], a[pivot * 4 + k]) = (a[pivot * 4 + k], a[col * 4 + k]);
                    (inv[col * 4 + k], inv[pivot * 4 + k]) = (inv[pivot * 4 + k], inv[col * 4 + k]);
                }

                var d = a[col * 4 + col];
                for (var k = 0; k < 4; k++)
                {
                    a[col * 4 + k] /= d;
                    inv[col * 4 + k] /= d;
                }

                for (var row = 0; row < 4; row++)
                {
                    var f = a[row * 4 + col];
                    if (row != col && f != 0)
                    {
                        for (var k = 0; k < 4; k++)
                        {
                            a[row * 4 + k] -= f * a[col * 4 + k];
                            inv[row * 4 + k] -= f * inv[col * 4 + k];
                        }
                    }
                }
            }

            return new Matrix3d(inv);
        }

        internal (double X, double Y, double Z) Apply(double x, double y, double z, double w)
        {
            var v = Values;
            return (v[0] * x + v[1] * y + v[2] * z + v[3] * w,
                    v[4] * x + v[5] * y + v[6] * z + v[7] * w,
                    v[8] * x + v[9] * y + v[10] * z + v[11] * w);
        }
    }

    internal static class TupleExtensions
    {
        public static Point3d ToPoint(this (double X, double Y, double Z) t) => new Point3d(t.X, t.Y, t.Z);

        public static Vector3d ToVector(this (double X, double Y, double Z) t) => new Vector3d(t.X, t.Y, t.Z);
    }

    /// <summary>
    /// This stub is a plain List&lt;Point3d&gt;, unlike AutoCAD's Point3dCollection, which wraps a
    /// native array and is disposable.
    /// </summary>
    public class Point3dCollection : List<Point3d>
    {
        public Point3dCollection()
        {
        }

        public Point3dCollection(Point3d[] points)
            : base(points)
        {
        }
    }
}
