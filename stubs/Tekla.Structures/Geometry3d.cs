// Stand-in for the Tekla Structures Open API's geometry (Tekla.Structures.Geometry3d; not served here): points and vectors.
using System;

namespace Tekla.Structures.Geometry3d
{
	/// <summary>
	/// A point of the model, in millimetres.
	/// </summary>
	public class Point
	{
		public Point()
		{
		}

		public Point(double x, double y, double z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		public double X { get; set; }

		public double Y { get; set; }

		public double Z { get; set; }
	}

	public class Vector : Point
	{
		public Vector()
		{
		}

		public Vector(double x, double y, double z) : base(x, y, z)
		{
		}

		/// <summary>
		/// Private here, unlike Tekla's public Vector.GetLength.
		/// </summary>
		private double GetLength()
		{
			return Math.Sqrt((X * X) + (Y * Y) + (Z * Z));
		}

		/// <summary>
		/// The vector of length one in the same direction (the zero vector stays zero).
		/// </summary>
		public Vector GetNormal()
		{
			double length = GetLength();
			return length == 0 ? new Vector() : new Vector(X / length, Y / length, Z / length);
		}
	}
}
