/*
 * Converts between the active AutoCAD view and a CameraInformation record in meters, and zooms the
 * view onto given entities. GetCameraInformation reads the view's direction, target, center and
 * twist into a camera position, look direction and up vector. ShowView writes such a record back
 * into the view. Both go through the same display-to-world matrix, one forward and one inverted.
 * ZoomToSelectedElements uses that matrix, inverted, to fit the view to the combined extents of
 * entities resolved from element handles.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace PriraTix.JalsaBex.Addins.Autodesk.AutoCAD.Helpers
{
	public static class CameraInformationHelper
	{
		/// <summary>
		/// Camera data is exchanged in meters; the drawing's INSUNITS is converted to or from this
		/// unit in both directions.
		/// </summary>
		private const UnitsValue CAMERA_INFO_UNITS = UnitsValue.Meters;
		/// <summary>
		/// Field of view, in degrees, reported for every perspective view regardless of the view's
		/// own lens settings.
		/// </summary>
		private const double DEFAULT_FOV = 40.0;

		/// <summary>
		/// Reads the active view and returns its camera without changing the drawing; the view
		/// record is disposed when done.
		/// </summary>
		public static CameraInformation GetCameraInformation()
		{
			var doc = DocumentHelper.GetActiveDocument();
			using (var viewTableRecord = doc.Editor.GetCurrentView())
			{
				var scaleFactor = UnitsConverter.GetConversionFactor(doc.Database.Insunits, CAMERA_INFO_UNITS);
				var cameraInfo = new CameraInformation();

				// ViewDirection points from the target toward the eye, so its negation is the
				// direction the camera looks.
				var cameraDirection = viewTableRecord.ViewDirection.Negate();
				var coordinateConversionMatrix = GetCoordinateConversionMatrix(viewTableRecord);
				// CenterPoint is in display coordinates on the target plane, so its z is 0.
				var realSpaceCenterPointOfView = new Point3d(viewTableRecord.CenterPoint.X, viewTableRecord.CenterPoint.Y, 0);
				var realSpaceCameraPosition = realSpaceCenterPointOfView.TransformBy(coordinateConversionMatrix);
				// Subtracting the look direction adds ViewDirection at its full length, placing
				// the eye at the target-plane center plus ViewDirection, then scaled to meters.
				var cameraPosition = (realSpaceCameraPosition - cameraDirection) * scaleFactor;

				// Display-space up axis turned by the twist; with twist 0 it is (0, 1, 0). The
				// matrix translation does not move a vector, so only its rotation applies.
				var realSpaceCameraUpVector = new Vector3d(Math.Sin(-viewTableRecord.ViewTwist), Math.Cos(viewTableRecord.ViewTwist), 0);
				realSpaceCameraUpVector = realSpaceCameraUpVector.TransformBy(coordinateConversionMatrix);
				var cameraUpVector = realSpaceCameraUpVector.GetNormal();

				if (viewTableRecord.PerspectiveEnabled)
				{
					cameraInfo.CameraViewType = CameraViewType.Perspective;
					// FieldOfView carries the lens length, while FOV always gets the fixed default
					// in radians.
					cameraInfo.FieldOfView = viewTableRecord.LensLength;
					cameraInfo.FOV = DEFAULT_FOV.ToRadians();
				}
				else
				{
					cameraInfo.CameraViewType = CameraViewType.Orthographic;
					// Half extents in meters, while ViewToWorldScale keeps the full height; with
					// factor 1, a view 20 high gives OrthoHeight 10 and ViewToWorldScale 20.
					cameraInfo.OrthoHeight = (viewTableRecord.Height * scaleFactor) / 2.0;
					cameraInfo.OrthoWidth = (viewTableRecord.Width * scaleFactor) / 2.0;
					cameraInfo.ViewToWorldScale = viewTableRecord.Height * scaleFactor;
				}

				cameraInfo.Position = new Point3D(cameraPosition.X, cameraPosition.Y, cameraPosition.Z);
				cameraInfo.UpVector = new Point3D(cameraUpVector.X, cameraUpVector.Y, cameraUpVector.Z);
				// Direction is normalized, while Position is not reduced to a unit vector.
				cameraInfo.Direction = new Point3D(cameraDirection.GetNormal().X, cameraDirection.GetNormal().Y, cameraDirection.GetNormal().Z);

				return cameraInfo;
			}
		}

		/// <summary>
		/// Applies a camera record to the active model-space view inside a transaction; it throws
		/// in paper space and returns without change when position, direction or up vector is null.
		/// </summary>
		public static void ShowView(CameraInformation cameraInfoToShow)
		{
			var doc = DocumentHelper.GetActiveDocument();

			if (doc.Editor.GetCurrentView().IsPaperspaceView)
			{
				throw new InvalidOperationException(Resources.OperationInPaperspace);
			}

			// Reverse factor, from meters back to drawing units.
			var scaleFactor = UnitsConverter.GetConversionFactor(CAMERA_INFO_UNITS, doc.Database.Insunits);

			if (cameraInfoToShow.Position == null || cameraInfoToShow.UpVector == null || cameraInfoToShow.Direction == null)
			{
				return;
			}

			var position = new Point3d(cameraInfoToShow.Position.X ?? 0, cameraInfoToShow.Position.Y ?? 0, cameraInfoToShow.Position.Z ?? 0) * scaleFactor;
			// Missing components fall back to defaults: direction Y becomes 1 and up Z becomes 1,
			// so a record with all components null looks along +Y with +Z up.
			var cameraDirection = new Vector3d(cameraInfoToShow.Direction.X ?? 0, cameraInfoToShow.Direction.Y ?? 1, cameraInfoToShow.Direction.Z ?? 0);
			var upVector = new Vector3d(cameraInfoToShow.UpVector.X ?? 0, cameraInfoToShow.UpVector.Y ?? 0, cameraInfoToShow.UpVector.Z ?? 1);

			using (var tr = doc.Database.TransactionManager.StartTransaction())
			{
				using (var viewTableRecord = doc.Editor.GetCurrentView())
				{
					double viewToWorldScale;
					switch (cameraInfoToShow.CameraViewType)
					{
						case CameraViewType.Orthographic:
							viewToWorldScale = cameraInfoToShow.ViewToWorldScale;

							viewTableRecord.PerspectiveEnabled = false;

							break;

						case CameraViewType.Perspective:
							// For perspective the value is an angle in radians, later used as the
							// field of view for the eye-to-target distance.
							viewToWorldScale = cameraInfoToShow.FOV ?? cameraInfoToShow.FieldOfView;
							viewTableRecord.PerspectiveEnabled = true;

							break;

						// Any other view type warns the user and returns before commit, leaving
						// the view unchanged.
						default:
							var message = Resources.NoCameraInfoFound;
							var title = Resources.Warning;

							System.Windows.MessageBox.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Warning);
							return;
					}

					// Taken before the view is resized, so the fallback width keeps the current
					// proportions.
					var aspectRatio = viewTableRecord.Width / viewTableRecord.Height;

					if (cameraInfoToShow.OrthoHeight != null && cameraInfoToShow.OrthoWidth != null)
					{
						// Stored half extents are doubled back to full size and converted to
						// drawing units.
						viewTableRecord.Height = (cameraInfoToShow.OrthoHeight * 2 * scaleFactor) ?? 1;
						viewTableRecord.Width = (cameraInfoToShow.OrthoWidth * 2 * scaleFactor) ?? 1;
					}
					else
					{
						// Without half extents, height comes from viewToWorldScale and width
						// follows the old aspect ratio; scale 10 and aspect 1.5 with factor 1 give
						// 10 high by 15 wide.
						viewTableRecord.Height = viewToWorldScale * scaleFactor;
						viewTableRecord.Width = viewToWorldScale * aspectRatio * scaleFactor;
					}

					var distFromTarget = 1.0;
					if (cameraInfoToShow.CameraViewType == CameraViewType.Perspective)
					{
						// Distance at which the view width spans the field of view: width 10 and
						// 0.698 rad (about 40°) give 10 / (2 · tan 0.349) ≈ 13.7.
						distFromTarget = GeometryHelper.GetDistanceFromTarget(viewTableRecord.Width, viewToWorldScale);
					}

					var normCameraDirection = cameraDirection.GetNormal().Negate();
					// ViewDirection must point back toward the eye, hence the negation; its length
					// is the eye-to-target distance, 1 for orthographic views.
					viewTableRecord.ViewDirection = new Vector3d(normCameraDirection.X * distFromTarget, normCameraDirection.Y * distFromTarget, normCameraDirection.Z * distFromTarget);
					// Target is chosen so that Target plus ViewDirection equals the requested
					// position.
					viewTableRecord.Target = position.Subtract(viewTableRecord.ViewDirection);
					// Built only after ViewDirection and Target are set, because the matrix
					// depends on them; inverted to map world into display coordinates.
					var coordinateConversionMatrix = GetCoordinateConversionMatrix(viewTableRecord).Inverse();

					// Reverses the up vector formula of GetCameraInformation, whose display x is
					// -sin(twist); Asin limits the recovered twist to -90°..90°.
					viewTableRecord.ViewTwist = Math.Asin(-upVector.GetNormal().TransformBy(coordinateConversionMatrix).X);

					var transformedPosition = position.TransformBy(coordinateConversionMatrix);
					viewTableRecord.CenterPoint = new Point2d(transformedPosition.X, transformedPosition.Y);

					// The edited record only takes effect through SetCurrentView; the transaction
					// is committed after it.
					doc.Editor.SetCurrentView(viewTableRecord);

					tr.Commit();
				}
			}
		}

		/// <summary>
		/// Fits the current view to the entities named by element handles; throws when none resolve
		/// to a live object.
		/// </summary>
		public static void ZoomToSelectedElements(SelectedElementsInfo selectedElements)
		{
			var doc = DocumentHelper.GetActiveDocument();
			var objectIds = ModelObjectsHelper.GetObjectIdFromSelectedElements(selectedElements);

			if (objectIds.Count == 0)
			{
				throw new InvalidOperationException("Could not extract ObjectId from selected elements");
			}

			var db = doc.Database;
			var editor = doc.Editor;

			using (var tr = db.TransactionManager.StartTransaction())
			{
				using (var viewTableRecord = editor.GetCurrentView())
				{
					// Same display-to-world matrix as GetCoordinateConversionMatrix, inverted so
					// the extents are expressed in display coordinates.
					var worldToEye = Matrix3d.PlaneToWorld(viewTableRecord.ViewDirection);
					worldToEye = Matrix3d.Displacement(viewTableRecord.Target - Point3d.Origin) * worldToEye;
					worldToEye = Matrix3d.Rotation(-viewTableRecord.ViewTwist, viewTableRecord.ViewDirection, viewTableRecord.Target) * worldToEye;
					worldToEye = worldToEye.Inverse();

					var extZoomedElements = GetExtentsOfSelectedElements(tr, objectIds);
					extZoomedElements.TransformBy(worldToEye);

					// View size is the extents' span in display x and y, and the center is their
					// midpoint.
					viewTableRecord.Width = extZoomedElements.MaxPoint.X - extZoomedElements.MinPoint.X;
					viewTableRecord.Height = extZoomedElements.MaxPoint.Y - extZoomedElements.MinPoint.Y;
					viewTableRecord.CenterPoint = new Point2d(
						(extZoomedElements.MaxPoint.X + extZoomedElements.MinPoint.X) / 2.0,
						(extZoomedElements.MaxPoint.Y + extZoomedElements.MinPoint.Y) / 2.0);

					editor.SetCurrentView(viewTableRecord);

					tr.Commit();
				}
			}
		}

		/// <summary>
		/// Also sets the editor's pickfirst selection to these ids, then unions each entity's
		/// GeometricExtents; the list must hold at least one id and every id must open as an
		/// Entity, otherwise the index or cast throws.
		/// </summary>
		public static Extents3d GetExtentsOfSelectedElements(Transaction tr, List<ObjectId> selectedElementsIds)
		{
			DocumentHelper.GetActiveDocument().Editor.SetImpliedSelection(selectedElementsIds.ToArray());
			var ext = ((Entity)tr.GetObject(selectedElementsIds[0], OpenMode.ForRead)).GeometricExtents;

			for (var i = 1; i < selectedElementsIds.Count; i++)
			{
				var subElementExt = ((Entity)tr.GetObject(selectedElementsIds[i], OpenMode.ForRead)).GeometricExtents;
				ext.AddExtents(subElementExt);
			}

			return ext;
		}

		/// <summary>
		/// Maps display coordinates to world: the view plane is set on the world origin, shifted to
		/// Target, then rotated by minus the twist about ViewDirection through Target; each matrix
		/// is multiplied on the left, so it applies after the earlier ones.
		/// </summary>
		private static Matrix3d GetCoordinateConversionMatrix(ViewTableRecord currentView)
		{
			var conversionMatrix = Matrix3d.PlaneToWorld(currentView.ViewDirection);
			conversionMatrix = Matrix3d.Displacement(currentView.Target - Point3d.Origin) * conversionMatrix;
			conversionMatrix = Matrix3d.Rotation(-currentView.ViewTwist, currentView.ViewDirection, currentView.Target) * conversionMatrix;

			return conversionMatrix;
		}
	}
}
