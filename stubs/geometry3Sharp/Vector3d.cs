// Stand-in for geometry3Sharp's g3.Vector3d (not served): a 3D vector of doubles with the members the add-ins call.
using System;

namespace g3
{
    public struct Vector3d
    {
        public double x;
        public double y;
        public double z;

        public static readonly Vector3d AxisZ = new Vector3d(0, 0, 1);

        public Vector3d(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        internal double LengthInternal => Math.Sqrt(x * x + y * y + z * z);
    }
}
