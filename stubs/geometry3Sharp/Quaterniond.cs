// Stand-in for geometry3Sharp's g3.Quaterniond (not served): a rotation quaternion from an axis and an angle in degrees, composed by product and turned into a rotation matrix.
using System;

namespace g3
{
    public struct Quaterniond
    {
        private readonly double x, y, z, w;

        /// <summary>Rotation of angleDeg degrees about axis (normalized here), counter-clockwise looking down the axis.</summary>
        public Quaterniond(Vector3d axis, double angleDeg)
        {
            double length = axis.LengthInternal;
            if (length == 0)
            {
                x = y = z = 0;
                w = 1;
                return;
            }

            double half = angleDeg * Math.PI / 360.0;
            double s = Math.Sin(half) / length;
            x = axis.x * s;
            y = axis.y * s;
            z = axis.z * s;
            w = Math.Cos(half);
        }

        private Quaterniond(double x, double y, double z, double w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        internal static Quaterniond Normalized(double x, double y, double z, double w)
        {
            double n = Math.Sqrt(x * x + y * y + z * z + w * w);
            return n == 0 ? new Quaterniond(0, 0, 0, 1) : new Quaterniond(x / n, y / n, z / n, w / n);
        }

        /// <summary>Hamilton product: a * b rotates by b first, then by a.</summary>
        public static Quaterniond operator *(Quaterniond a, Quaterniond b)
        {
            return new Quaterniond(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        /// <summary>The rotation matrix acting on column vectors (v' = R v); a non-unit quaternion is treated as its normalized self.</summary>
        public Matrix3d ToRotationMatrix()
        {
            double n = x * x + y * y + z * z + w * w;
            double s = n == 0 ? 0 : 2 / n;
            double xx = x * x * s, yy = y * y * s, zz = z * z * s;
            double xy = x * y * s, xz = x * z * s, yz = y * z * s;
            double wx = w * x * s, wy = w * y * s, wz = w * z * s;
            return new Matrix3d(
                1 - (yy + zz), xy - wz, xz + wy,
                xy + wz, 1 - (xx + zz), yz - wx,
                xz - wy, yz + wx, 1 - (xx + yy));
        }
    }
}
