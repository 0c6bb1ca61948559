using Autodesk.Revit.DB;
using g3;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Utils;

internal static class GeometryHelper
{
    /// <summary>
    /// The X, Y and Z Euler angles (radians, applied X then Y then Z) of a rotation matrix.
    /// </summary>
    public static XYZ RotationMatrixToEulerXYZ(g3.Matrix3d R)
    {
        double r00 = R[0, 0];
        double r01 = R[0, 1];
        double r02 = R[0, 2];
        double r11 = R[1, 1];
        double r12 = R[1, 2];
        double r21 = R[2, 1];
        double r22 = R[2, 2];

        // Clamped because rounding can push r02 just past ±1, where Asin returns NaN.
        double y = Math.Asin(MathUtil.Clamp(r02, -1.0, 1.0));
        double x, z;
        // Below this threshold, cos(y) is far enough from zero to separate x and z. The value
        // 0.99999 corresponds to about 89.7 degrees.
        if (Math.Abs(r02) < 0.99999)
        {
            x = Math.Atan2(-r12, r22);
            z = Math.Atan2(-r01, r00);
        }
        else
        {
            // cos(y) is 0: only the sum of x and z counts.
            x = Math.Atan2(r21, r11);
            z = 0.0;
        }

        return new XYZ(x, y, z);
    }
}
