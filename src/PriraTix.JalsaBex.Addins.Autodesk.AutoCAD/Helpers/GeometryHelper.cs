/*
 * Math helpers for view placement: Euler angles from a rotation matrix, and the eye distance that
 * fits a width into a field of view.
 */
using Autodesk.AutoCAD.Geometry;
using g3;
using System;

namespace PriraTix.JalsaBex.Addins.Autodesk.AutoCAD.Helpers
{
	internal static class GeometryHelper
	{
		public static Point3d RotationMatrixToEulerXYZ(g3.Matrix3d R)
		{
			double r00 = R[0, 0];
			double r01 = R[0, 1];
			double r02 = R[0, 2];
			double r11 = R[1, 1];
			double r12 = R[1, 2];
			double r21 = R[2, 1];
			double r22 = R[2, 2];

			// Clamp keeps rounding past ±1 from making Asin return NaN; near ±1 the y rotation is
			// ±90°, x and z can't be separated, so z is fixed at 0.
			double y = Math.Asin(MathUtil.Clamp(r02, -1.0, 1.0));
			double x, z;
			if (Math.Abs(r02) < 0.99999)
			{
				x = Math.Atan2(-r12, r22);
				z = Math.Atan2(-r01, r00);
			}
			else
			{ // it suffices to make cos(y) = 0
				x = Math.Atan2(r21, r11);
				z = 0.0;
			}

			return new Point3d(x, y, z);
		}

		public static double GetDistanceFromTarget(double viewWidth, double fieldOfViewRad)
		{
			return viewWidth / (2.0 * Math.Tan(fieldOfViewRad / 2.0));
		}
	}
}
