/*
 * Converts cameras both ways between a Tekla view and a viewpoint. Positions and orthographic
 * sizes scale by 1000, directions are normalized, and the field of view changes between degrees
 * and radians. Reading a perspective camera stores the angle in both units; writing prefers the
 * radians value. Missing stored values fall back to zero, and the up vector falls back to Z up.
 */
using System;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model.UI;

namespace PriraTix.JalsaBex.Addins.Trimble.TeklaStructures.Utils
{
	/// <summary>
	/// Converts between a Tekla view camera (millimetres, field of view in degrees) and a viewpoint's camera information (metres, radians).
	/// </summary>
	internal static class TeklaCameraHelper
	{
		private const double MillimetresPerMetre = 1000.0;

		public static CameraInformation ToCameraInformation(ViewCamera camera)
		{
			Vector direction = camera.DirectionVector.GetNormal();
			Vector upVector = camera.UpVector.GetNormal();
			// For example, a location of (12000, 3000, 1500) mm becomes (12, 3, 1.5) m.
			CameraInformation cameraInformation = new CameraInformation
			{
				Position = new Point3D(camera.Location.X / MillimetresPerMetre, camera.Location.Y / MillimetresPerMetre, camera.Location.Z / MillimetresPerMetre),
				Direction = new Point3D(direction.X, direction.Y, direction.Z),
				UpVector = new Point3D(upVector.X, upVector.Y, upVector.Z)
			};
			if (camera.Projection == ProjectionType.Perspective)
			{
				cameraInformation.CameraViewType = CameraViewType.Perspective;
				cameraInformation.FieldOfView = camera.FieldOfView;
				// For example, 60 degrees gives about 1.0472 radians.
				cameraInformation.FOV = camera.FieldOfView * Math.PI / 180.0;
			}
			else
			{
				cameraInformation.CameraViewType = CameraViewType.Orthographic;
				// The ortho values are half the view size: a 20000 mm wide view gives 10 m. The
				// scale keeps the full height.
				cameraInformation.OrthoWidth = camera.Width / MillimetresPerMetre / 2.0;
				cameraInformation.OrthoHeight = camera.Height / MillimetresPerMetre / 2.0;
				cameraInformation.ViewToWorldScale = camera.Height / MillimetresPerMetre;
			}
			return cameraInformation;
		}

		public static ViewCamera ToViewCamera(CameraInformation cameraInformation, View view)
		{
			ViewCamera camera = new ViewCamera
			{
				View = view,
				Location = new Point(ToMillimetres(cameraInformation.Position.X), ToMillimetres(cameraInformation.Position.Y), ToMillimetres(cameraInformation.Position.Z)),
				DirectionVector = new Vector(cameraInformation.Direction.X ?? 0, cameraInformation.Direction.Y ?? 0, cameraInformation.Direction.Z ?? 0),
				UpVector = new Vector(cameraInformation.UpVector?.X ?? 0, cameraInformation.UpVector?.Y ?? 0, cameraInformation.UpVector?.Z ?? 1)
			};
			if (cameraInformation.CameraViewType == CameraViewType.Perspective)
			{
				camera.Projection = ProjectionType.Perspective;
				camera.FieldOfView = cameraInformation.FOV.HasValue ? cameraInformation.FOV.Value * 180.0 / Math.PI : cameraInformation.FieldOfView;
			}
			else
			{
				camera.Projection = ProjectionType.Orthogonal;
				// A null half size makes the product null, so the full scale value is used
				// instead; if both are null the size is 0. For example, OrthoWidth 10 gives 20000
				// mm, the inverse of reading.
				camera.Width = ToMillimetres(cameraInformation.OrthoWidth * 2.0 ?? cameraInformation.ViewToWorldScale);
				camera.Height = ToMillimetres(cameraInformation.OrthoHeight * 2.0 ?? cameraInformation.ViewToWorldScale);
			}
			return camera;
		}

		private static double ToMillimetres(double? metres)
		{
			return (metres ?? 0) * MillimetresPerMetre;
		}
	}
}
