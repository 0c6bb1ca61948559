using System;

namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
	/// <summary>
	/// A clip plane is fixed by a point on it and a direction; Distance, if still sent, is not
	/// needed.
	/// </summary>
	public interface IClipPlane
	{
		/// <summary>
		/// The position of the Revit point on the plane
		/// </summary>
		IPoint3D Location { get; set; }

		/// <summary>
		/// The location of the Revit point from the origin of the canvas
		/// </summary>
		IPoint3D Direction { get; set; }

		/// <summary>
		/// Distance from canvas origin to the Clip plane.
		/// Used by the JalsaBex viewer canvas
		/// </summary>
		[Obsolete("The distance is not needed anymore - it is now calculated by the addin.  Date to be removed: 2017-10-30")]
		double Distance { get; set; }
	}
}
