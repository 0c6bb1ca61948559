using JalsaBex.Common.WebAPI.Models.Common;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Project 2D Sheet Instance Input
	/// </summary>
	public class Project2DSheetInstanceInput
	{
		/// <summary>
		/// Position
		/// </summary>
		public Point3D Position { get; set; }

		/// <summary>
		/// Rotation
		/// </summary>
		public Point3D Rotation { get; set; }

		/// <summary>
		/// Crop Box Size
		/// </summary>
		public Point3D CropBoxSize { get; set; }

		/// <summary>
		/// Crop Box Center
		/// </summary>
		public Point3D CropBoxCenter { get; set; }

		/// <summary>
		/// Crop Box Rotation
		/// </summary>
		public Point3D CropBoxRotation { get; set; }

		/// <summary>
		/// Scale
		/// </summary>
		[Min(-1)]
		public double Scale { get; set; }

		/// <summary>
		/// IsClippingPlaneInverted
		/// </summary>
		public bool IsClippingPlaneInverted { get; set; }

		/// <summary>
		/// ViewUniqueId
		/// </summary>
		public string ViewUniqueId { get; set; }

		/// <summary>
		/// ViewName
		/// </summary>
		public string ViewName { get; set; }

		/// <summary>
		/// Flag for specifying if this instance is to be treated as default
		/// </summary>
		public bool IsDefault { get; set; }
	}
}
