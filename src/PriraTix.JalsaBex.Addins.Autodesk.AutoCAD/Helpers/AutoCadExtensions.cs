/*
 * Extension methods for AutoCAD geometry: one scales a point's coordinates from degrees to
 * radians, and two copy X, Y and Z between AutoCAD's Point3d and the JalsaBex Point3D.
 */
using Autodesk.AutoCAD.Geometry;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;

namespace PriraTix.JalsaBex.Addins.Autodesk.AutoCAD.Helpers
{
    public static class AutoCadExtensions
    {
        public static Point3d ToRadians(this Point3d degrees)
        {
            // Each coordinate is scaled by π/180, so (180, 90, 0) becomes (π, π/2, 0).
            return degrees / 180.0 * System.Math.PI;
        }

        public static Point3d ToAutoCadPoint3D(this Point3D point)
        {
            return new Point3d(point.X.Value, point.Y.Value, point.Z.Value);
        }

        public static Point3D ToJalsaBexPoint3D(this Point3d point)
        {
            return new Point3D(point.X, point.Y, point.Z);
        }
    }
}
