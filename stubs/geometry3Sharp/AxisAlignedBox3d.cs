// Stand-in for geometry3Sharp's g3.AxisAlignedBox3d (not served): a box given by its corners, scaled about its centre.
using System;

namespace g3
{
    public struct AxisAlignedBox3d
    {
        public Vector3d Min;
        public Vector3d Max;

        public AxisAlignedBox3d(Vector3d vMin, Vector3d vMax)
        {
            Min = new Vector3d(Math.Min(vMin.x, vMax.x), Math.Min(vMin.y, vMax.y), Math.Min(vMin.z, vMax.z));
            Max = new Vector3d(Math.Max(vMin.x, vMax.x), Math.Max(vMin.y, vMax.y), Math.Max(vMin.z, vMax.z));
        }

        /// <summary>Scales each half-extent by its factor, keeping the centre where it is.</summary>
        public void Scale(double sx, double sy, double sz)
        {
            double cx = (Min.x + Max.x) / 2, cy = (Min.y + Max.y) / 2, cz = (Min.z + Max.z) / 2;
            double ex = (Max.x - Min.x) / 2 * sx, ey = (Max.y - Min.y) / 2 * sy, ez = (Max.z - Min.z) / 2 * sz;
            Min = new Vector3d(cx - ex, cy - ey, cz - ez);
            Max = new Vector3d(cx + ex, cy + ey, cz + ez);
        }
    }
}
