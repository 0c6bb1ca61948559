/*
 * Wraps Revit API work for the add-in: finding or creating per-user 3D views and a drafting view,
 * turning the open view into camera and section-box models, exporting view images, and mapping
 * element hide, isolate and selection state to and from lists of unique ids. Camera and
 * section-box exports convert Revit points through RevitUtils and RevitExtensions into external
 * models, and section boxes go back into Revit through RestoreSectionBoxModel. Element ids leave
 * through GetElementUniqueIdForExport and GetDocumentItems, which split them into a
 * Revit-unique-id group and an IFC-GUID group. GetViewImage activates a view, exports it to a
 * temporary PNG, then removes the file and the drafting view. Only some methods open their own
 * transactions.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.Utils;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Common;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using JalsaBex.Common.BIMModeling;
using JalsaBex.Common.Guards;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using Application = System.Windows.Forms.Application;
using CameraInformation = PriraTix.JalsaBex.Data.ExternalServiceObjects.CameraInformation;
using CameraViewType = PriraTix.JalsaBex.Data.ExternalServiceObjects.CameraViewType;
using Point3D = PriraTix.JalsaBex.Data.ExternalServiceObjects.Point3D;
using SectionBox = PriraTix.JalsaBex.Data.ExternalServiceObjects.SectionBox;
using Element = Autodesk.Revit.DB.Element;
using ViewType = Autodesk.Revit.DB.ViewType;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit
{
	/// <summary>
	/// Every member is static and works on the Document or UIDocument passed in, so the only shared
	/// data are the view-name constants below.
	/// </summary>
	public static class RevitHelpers
	{
		/// <summary>
		/// Names that set the add-in's own views apart from user views in GetUser3DViews; referring
		/// to constants declared after the array is fine because const values are fixed at compile
		/// time.
		/// </summary>
		private static readonly string[] JalsaBexViews = {
			BIM_TRACK_PERSPECTIVE_CAMERA_NAME,
			BIM_TRACK_ORTHOGONAL_VIEW_NAME,
			BIM_TRACK_DRAFTING_VIEW_NAME
		};
		private const string BIM_TRACK_PERSPECTIVE_CAMERA_NAME = "JalsaBex Perspective Camera";
		private const string BIM_TRACK_ORTHOGONAL_VIEW_NAME = "JalsaBex Orthogonal View";
		private const string BIM_TRACK_DRAFTING_VIEW_NAME = "JalsaBex Drafting View";
		/// <summary>
		/// Degrees value written into CameraInformation.FieldOfView by the obsolete
		/// GetCameraInformation; the newer camera methods do not read it.
		/// </summary>
		public const double FOV_IN_DEGREE = 45.0;

		/// <summary>
		/// Runs in its own transaction: it searches the non-template 3D views for the exact
		/// drafting-view name and deletes the first match. When the transaction cannot start or no
		/// view matches, it returns before Commit, so nothing is deleted. GetViewImage calls it
		/// from its finally block.
		/// </summary>
		private static void DeleteJalsaBexDraftingView(UIDocument document)
		{
			using (var trans = new Transaction(document.Document))
			{
				if (trans.Start("Delete JalsaBex drafting view") != TransactionStatus.Started) return;
				var view = Get3DViews(document.Document).FirstOrDefault(o => o.Name == BIM_TRACK_DRAFTING_VIEW_NAME);
				if (view == null) return;
				document.Document.Delete(view.Id);
				trans.Commit();
			}
		}

		public static IEnumerable<View3D> Get3DViews(Document doc)
		{
			// Lazy query over all View3D elements with templates removed; each enumeration reruns
			// the collector, so callers that need a stable list should materialize it.
			return new FilteredElementCollector(doc).OfClass(typeof(View3D)).Select(elem => new {elem, view3D = (View3D) elem}).Where(a => !a.view3D.IsTemplate).Select(a => a.view3D);
		}

		public static IEnumerable<View3D> GetUser3DViews(Document doc)
		{
			// Exact, case-sensitive comparison against the three base names.
			return Get3DViews(doc).Where(view => JalsaBexViews.All(name => name != view.Name));
		}

		public static View3D GetJalsaBexOrthogonalView(Document doc)
		{
			var views = Get3DViews(doc);
			// The name comes from GetViewName, so each Revit user gets a separate view: the base
			// name followed by the username in parentheses.
			var viewName = GetViewName(BIM_TRACK_ORTHOGONAL_VIEW_NAME, doc.Application.Username);
			var view = views.FirstOrDefault(o => o.Name == viewName);
			if (view == null)
			{
				using (var trans = doc.StartTransaction("Open orthogonal view"))
				{
					// Uses the first ThreeDimensional ViewFamilyType; First throws
					// InvalidOperationException if the document has none.
					view = View3D.CreateIsometric(doc, GetFamilyViews(doc).First().Id);
					view.Name = viewName;
					// Visibility defaults are applied inside the same transaction, before Commit,
					// so the new view is saved with them.
					SetDefaultViewVisibilityOverrides(view);
					trans.Commit();
				}
			}

			return view;
		}

		public static View3D GetJalsaBexPerspectiveView(Document doc)
		{
			var views = Get3DViews(doc);
			var viewName = GetViewName(BIM_TRACK_PERSPECTIVE_CAMERA_NAME, doc.Application.Username);
			var view = views.FirstOrDefault(o => o.Name == viewName);
			if (view != null)
			{
				return view;
			}

			using (var trans = doc.StartTransaction("Open perspective view"))
			{
				// Same lookup-or-create flow as GetJalsaBexOrthogonalView, but here a perspective
				// view is created.
				view = View3D.CreatePerspective(doc, GetFamilyViews(doc).First().Id);
				view.Name = viewName;
				SetDefaultViewVisibilityOverrides(view);
				trans.Commit();
				return view;
			}
		}

		/// <summary>
		/// Builds the older CameraInformation model in one method. Non-perspective 3D, plan,
		/// section and sheet views get orthographic data, and perspective 3D views get perspective
		/// data. Any other view yields an empty object. Any exception, including the missing-UIView
		/// case, yields null.
		/// </summary>
		[Obsolete("To remove when WCF is disconnected. The code has been split between GetOrthogonalCamera and GetPerspectiveCamera methods")]
		public static CameraInformation GetCameraInformation(UIDocument uiDoc, View view)
		{
			var v3DView = view as View3D;
			var vPlanView = view as ViewPlan;
			var vSectionView = view as ViewSection;
			var vSheetView = view as ViewSheet;
			try
			{
				var ci = new CameraInformation();
				XYZ targetOfCamera;
				var isPerspective = v3DView is {IsPerspective: true};

				if (!isPerspective && (v3DView != null || vPlanView != null || vSectionView != null || vSheetView != null))
				{
					// We need the UIView to get the corners
					var uiView = uiDoc.GetOpenUIViews().FirstOrDefault(uiv => uiv.ViewId == view.Id);
					if (uiView == null)
					{
						throw new InvalidOperationException();
					}

					// Processes pending Windows Forms messages before the zoom corners are read.
					Application.DoEvents();
					var firstCorner = uiView.GetZoomCorners()[0];
					var secondCorner = uiView.GetZoomCorners()[1];

					var xCenter = (firstCorner.X + secondCorner.X) / 2;
					var yCenter = (firstCorner.Y + secondCorner.Y) / 2;
					var zCenter = (firstCorner.Z + secondCorner.Z) / 2;
					targetOfCamera = new XYZ(xCenter, yCenter, zCenter);

					var diag = firstCorner.Subtract(secondCorner);
					// Half the diagonal between the two zoom corners; OrthoHeight and OrthoWidth
					// below split it by the diagonal's angle to RightDirection.
					var lengthDiag = firstCorner.DistanceTo(secondCorner) / 2;
					var viewToWorldScale = lengthDiag * RevitExtensions.ToMeters(Math.Sin(diag.AngleTo(view.RightDirection)));

					var viewOrientation3D = RevitUtils.ConvertBasePoint(uiDoc.Document, targetOfCamera, view.ViewDirection,
						view.UpDirection);
					var camPosition = viewOrientation3D.EyePosition;
					var forwardDirection = viewOrientation3D.ForwardDirection;
					var upVector = viewOrientation3D.UpDirection;

					ci.CameraViewType = CameraViewType.Orthographic;
					ci.ViewToWorldScale = viewToWorldScale;
					// Direction is the negated ForwardDirection, the same sign convention
					// GetOrthogonalCamera uses.
					ci.Direction = new Point3D(-forwardDirection.X, -forwardDirection.Y, -forwardDirection.Z);
					ci.UpVector = new Point3D(upVector.X, upVector.Y, upVector.Z);
					ci.Position = new Point3D(RevitExtensions.ToMeters(camPosition.X), RevitExtensions.ToMeters(camPosition.Y),
						RevitExtensions.ToMeters(camPosition.Z));
					ci.OrthoHeight = lengthDiag * RevitExtensions.ToMeters(Math.Abs(Math.Sin(diag.AngleTo(view.RightDirection))));
					ci.OrthoWidth = lengthDiag * RevitExtensions.ToMeters(Math.Abs(Math.Cos(diag.AngleTo(view.RightDirection))));
				}
				else if (isPerspective)
				{
					targetOfCamera = view.Origin;

					var viewOrientation3D = RevitUtils.ConvertBasePoint(uiDoc.Document, targetOfCamera, view.ViewDirection,
						view.UpDirection);
					var camPosition = viewOrientation3D.EyePosition;
					var forwardDirection = viewOrientation3D.ForwardDirection;
					var upVector = viewOrientation3D.UpDirection;

					ci.CameraViewType = CameraViewType.Perspective;
					ci.Direction = new Point3D(-forwardDirection.X, -forwardDirection.Y, -forwardDirection.Z);
					ci.UpVector = new Point3D(upVector.X, upVector.Y, upVector.Z);
					ci.FieldOfView = FOV_IN_DEGREE;
					ci.Position = new Point3D(RevitExtensions.ToMeters(camPosition.X), RevitExtensions.ToMeters(camPosition.Y),
						RevitExtensions.ToMeters(camPosition.Z));
					// FOV gets the same fixed literal that GetPerspectiveCamera writes into
					// FieldOfView.
					ci.FOV = 0.8726646259971648;
				}

				return ci;
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Works only for orthographic 3D, plan and section views and returns null for any other
		/// view. It needs the view to be open in a UIView, or it throws InvalidOperationException.
		/// Example: corners (0,0,0) and (6,8,0) give target (3,4,0) and lengthDiag 5. With
		/// RightDirection (1,0,0), the diagonal (-6,-8,0) has cosine -0.6 and sine 0.8, so Height
		/// is 5 × ToMeters(0.8) and Width is 5 × ToMeters(0.6).
		/// </summary>
		public static OrthogonalCamera GetOrthogonalCamera(UIDocument uiDoc, View view)
		{
			var v3DView = view as View3D;
			var vPlanView = view as ViewPlan;
			var vSectionView = view as ViewSection;

			if (v3DView is {IsPerspective: true} || (v3DView is null && vPlanView is null &&
			    vSectionView is null))
			{
				return null;
			}

			// We need the UIView to get the corners
			var uiView = uiDoc.GetOpenUIViews().FirstOrDefault(uiv => uiv.ViewId == view.Id);

			if (uiView == null)
			{
				throw new InvalidOperationException();
			}

			// Get the corners of the view (using center of box)
			var corners = uiView.GetZoomCorners();

			// Corner 0 and corner 1 are labelled min and max, but only their average and
			// difference are used. Swapping them leaves the center, the half-diagonal, the sine
			// and the absolute cosine unchanged.
			var xMin = corners[0].X;
			var xMax = corners[1].X;
			var yMin = corners[0].Y;
			var yMax = corners[1].Y;
			var zMin = corners[0].Z;
			var zMax = corners[1].Z;

			var xCenter = (xMin + xMax) / 2;
			var yCenter = (yMin + yMax) / 2;
			var zCenter = (zMin + zMax) / 2;

			// The point hit on the target
			var targetOfCamera = new XYZ(xCenter, yCenter, zCenter);

			// The diagonal vector
			var diag = corners[0].Subtract(corners[1]);

			// The length of the diagonal
			var lengthDiag = corners[0].DistanceTo(corners[1]) / 2;

			// Length of diag/2*sin
			var viewToWorldScale = lengthDiag * RevitExtensions.ToMeters(Math.Sin(diag.AngleTo(view.RightDirection)));

			var viewOrientation3D = RevitUtils.ConvertBasePoint(uiDoc.Document, targetOfCamera, view.ViewDirection,
				view.UpDirection);

			// The position in external coordinates
			var camPosition = viewOrientation3D.EyePosition;
			// Direction in revit coordinates, but in BIM Track internal convention
			var viewForwardVector = viewOrientation3D.ForwardDirection.Negate();
			// Up vector in revit coordinates, but in BIM Track internal convention
			var upVector = viewOrientation3D.UpDirection;

			return new OrthogonalCamera
			{
				ViewToWorldScale = viewToWorldScale, CameraPosition = RevitExtensions.ToWebApiPoint3DFeetToMeters(camPosition),
				CameraDirection = RevitExtensions.ToWebApiVector3D(viewForwardVector), CameraUpVector = RevitExtensions.ToWebApiVector3D(upVector),
				Height = lengthDiag * RevitExtensions.ToMeters(Math.Abs(Math.Sin(diag.AngleTo(view.RightDirection)))),
				Width = lengthDiag * RevitExtensions.ToMeters(Math.Abs(Math.Cos(diag.AngleTo(view.RightDirection)))),
			};
		}

		/// <summary>
		/// Returns null for anything but a perspective View3D. A non-3D view makes v3DView null,
		/// and an orthographic one fails the IsPerspective check. The camera is built from
		/// view.Origin and the view's direction vectors, and the field of view is a fixed constant
		/// rather than a value read from the view.
		/// </summary>
		public static PerspectiveCamera GetPerspectiveCamera(UIDocument uiDoc, View view)
		{
			var v3DView = view as View3D;

			if (v3DView is {IsPerspective: false} or null)
			{
				return null;
			}

			var targetOfCamera = view.Origin;

			var viewOrientation3D = RevitUtils.ConvertBasePoint(uiDoc.Document, targetOfCamera, view.ViewDirection,
				view.UpDirection);

			// The position in external coordinates
			var camPosition = viewOrientation3D.EyePosition;
			// Direction in revit coordinates, but in BIM Track internal convention
			var viewForwardVector = viewOrientation3D.ForwardDirection.Negate();
			// Up vector in revit coordinates, but in BIM Track internal convention
			var upVector = viewOrientation3D.UpDirection;

			return new PerspectiveCamera
			{
				CameraDirection = RevitExtensions.ToWebApiVector3D(viewForwardVector),
				CameraUpVector = RevitExtensions.ToWebApiVector3D(upVector),
				CameraPosition = RevitExtensions.ToWebApiPoint3DFeetToMeters(camPosition),
				FieldOfView = 0.8726646259971648
			};
		}

		/// <summary>
		/// Dispatches by view type; views that are neither plans nor sections give null.
		/// </summary>
		public static SectionBox ExportSectionBoxFrom2DView(UIDocument uiDoc, View view)
		{
			if (view is ViewPlan viewPlan)
			{
				return ExportSectionBoxFromViewPlan(uiDoc, viewPlan);
			}
			if (view is ViewSection viewSection)
			{
				return ExportSectionBoxFromViewSection(uiDoc, viewSection);
			}
			return null;
		}

		/// <summary>
		/// The vertical extent comes from the view range. Each plane's offset is added to its
		/// level's ProjectElevation, or used alone when the level lookup returns null. Example: a
		/// top level at 10 with offset 2 and a depth level at 0 with offset -1 give max 12 and min
		/// -1.
		/// </summary>
		public static SectionBox ExportSectionBoxFromViewPlan(UIDocument uiDoc, ViewPlan view)
		{
			var viewRange = view.GetViewRange();
			var topLevel = (Level)uiDoc.Document.GetElement(viewRange.GetLevelId(PlanViewPlane.TopClipPlane));

			var max = topLevel != null
				? topLevel.ProjectElevation + viewRange.GetOffset(PlanViewPlane.TopClipPlane)
				: viewRange.GetOffset(PlanViewPlane.TopClipPlane);

			var bottomLevel = (Level)uiDoc.Document.GetElement(viewRange.GetLevelId(PlanViewPlane.ViewDepthPlane));

			var min = bottomLevel != null
				? bottomLevel.ProjectElevation + viewRange.GetOffset(PlanViewPlane.ViewDepthPlane)
				: viewRange.GetOffset(PlanViewPlane.ViewDepthPlane);

			// Sorting the two values keeps Min below Max even when the depth plane lies above the
			// top clip plane.
			var trueMax = Math.Max(max, min);
			var trueMin = Math.Min(max, min);

			XYZ topLeft, bottomRight;

			if (view.CropBoxActive)
			{
				topLeft = view.CropBox.Min;
				bottomRight = view.CropBox.Max;
			}
			else
			{
				// Without an active crop box, a fixed square footprint centered on the origin is
				// used instead of the crop extents.
				topLeft = new XYZ(-3280, -3280, 0);
				bottomRight = new XYZ(3280, 3280, 0);
			}

			// Only the crop box's axes are copied; Origin stays at the identity transform's zero
			// origin.
			var transform = new Transform(Transform.Identity) {
				BasisX = view.CropBox.Transform.BasisX,
				BasisY = view.CropBox.Transform.BasisY,
				BasisZ = view.CropBox.Transform.BasisZ
			};

			var bbox = new BoundingBoxXYZ
			{
				Min = new XYZ(topLeft.X, topLeft.Y, trueMin),
				Max = new XYZ(bottomRight.X, bottomRight.Y, trueMax),
				Transform = transform
			};

			// The section box center is taken from this bounding box, since no centerPosition is
			// passed.
			return ExportSectionBoxModel(uiDoc.Document, bbox);
		}

		/// <summary>
		/// Returns null unless the crop box is active. The depth is the crop box itself when far
		/// clipping is on; otherwise the box's min Z is pushed further back. The box is then placed
		/// in a frame whose axes are the view direction, the right vector and the up vector.
		/// </summary>
		public static SectionBox ExportSectionBoxFromViewSection(UIDocument uiDoc, ViewSection view)
		{
			if (!view.CropBoxActive)
			{
				return null;
			}

			XYZ cropBoxMin, cropBoxMax;

			var far = view.get_Parameter(BuiltInParameter.VIEWER_BOUND_FAR_CLIPPING);
			if (Convert.ToBoolean(far.AsInteger()))
			{
				cropBoxMin = view.CropBox.Min;
				cropBoxMax = view.CropBox.Max;
			}
			else
			{
				// Without far clipping, the box is extended by the absolute value of the smallest
				// crop-box min Z over all 3D views, measured in the section's crop coordinates.
				// Min throws InvalidOperationException when the document has no non-template 3D
				// view.
				var minDist = Get3DViews(uiDoc.Document).ToList()
					.Min(x => view.CropBox.Transform.Inverse.OfPoint(x.CropBox.Min).Z);
				cropBoxMin = new XYZ(view.CropBox.Min.X, view.CropBox.Min.Y, view.CropBox.Min.Z - Math.Abs(minDist));
				cropBoxMax = view.CropBox.Max;
			}
			// Cyclic axis swap: a point (x, y, z) maps to (z, x, y) plus the crop origin, so (2,
			// 3, 5) becomes (5, 2, 3) + origin.
			var rotate = new Transform(Transform.Identity) {
				BasisX = new XYZ(0, 1, 0),
				BasisY = new XYZ(0, 0, 1),
				BasisZ = new XYZ(1, 0, 0),
				Origin = view.CropBox.Transform.Origin
			};

			var bbox = new BoundingBoxXYZ
			{
				Min = rotate.OfPoint(cropBoxMin),
				Max = rotate.OfPoint(cropBoxMax),
				Transform = new Transform(Transform.Identity)
				{
					BasisX = view.ViewDirection,
					BasisY = view.RightDirection,
					BasisZ = view.UpDirection
				}
			};

			// The same corners in model coordinates; this box's center is passed as the section
			// box center instead of the center of the rotated box.
			var cropBbox = new BoundingBoxXYZ
			{
				Max = view.CropBox.Transform.OfPoint(cropBoxMax),
				Min = view.CropBox.Transform.OfPoint(cropBoxMin),
			};

			return ExportSectionBoxModel(uiDoc.Document, bbox, cropBbox.GetCenter());
		}

		/// <summary>
		/// Puts the eye at zero, takes up from the active view, and sets forward to the negated
		/// ViewDirection, since Revit's ViewDirection points out of the screen toward the viewer.
		/// </summary>
		public static ViewOrientation3D GetCurrentViewOrientation(UIDocument uidoc)
		{
			var upVector = uidoc.ActiveView.UpDirection;
			var viewForwardVector = uidoc.ActiveView.ViewDirection.Negate();

			return new ViewOrientation3D(new XYZ(0, 0, 0), upVector, viewForwardVector);
		}

		/// <summary>
		/// Lazy query; the GetJalsaBex*View methods take its first item, so a document without a 3D
		/// view family type makes them throw.
		/// </summary>
		private static IEnumerable<ViewFamilyType> GetFamilyViews(Document doc)
		{
			return new FilteredElementCollector(doc).OfClass(typeof(ViewFamilyType))
				.Select(elem => new {elem, type = (ViewFamilyType) elem})
				.Where(a => a.type.ViewFamily == ViewFamily.ThreeDimensional)
				.Select(a => a.type);
		}

		/// <summary>
		/// Finds any view, of any type, whose name exactly matches the drafting-view constant, with
		/// no username suffix. Otherwise it creates one in a new transaction. A failed start or any
		/// error during creation rolls the transaction back and rethrows the exception.
		/// </summary>
		public static View GetOrCreateJalsaBexDraftingView(UIDocument uiDocument)
		{
			View view = FindExistingJalsaBexView(uiDocument.Document);
			if (view != null)
			{
				return view;
			}

			using (var transaction = new Transaction(uiDocument.Document))
			{
				try
				{
					if (transaction.Start("Create JalsaBex drafting view") !=
					    TransactionStatus.Started)
					{
						throw new InvalidOperationException();
					}

					view = CreateJalsaBexView(uiDocument.Document);
					view.Name = BIM_TRACK_DRAFTING_VIEW_NAME;
					transaction.Commit();
				}
				catch (Exception)
				{
					transaction.RollBack();
					throw;
				}

				return view;
			}
		}

		private static View FindExistingJalsaBexView(Document document)
		{
			return new FilteredElementCollector(document)
				.OfClass(typeof(View))
				.Select(elem => new {elem, view = (View) elem})
				.Where(a => a.view.Name == BIM_TRACK_DRAFTING_VIEW_NAME)
				.Select(a => a.view)
				.FirstOrDefault();
		}

		/// <summary>
		/// Picks the first available kind in this order: a drafting view, then a sheet with no
		/// title block (InvalidElementId), then an isometric 3D view. A document with none of these
		/// family types throws.
		/// </summary>
		private static View CreateJalsaBexView(Document document)
		{
			var families = new FilteredElementCollector(document)
				.OfClass(typeof(ViewFamilyType))
				.Cast<ViewFamilyType>().ToList();
			var drafting = families.FirstOrDefault(q => q.ViewFamily == ViewFamily.Drafting);
			if (drafting != null)
			{
				return ViewDrafting.Create(document, drafting.Id);
			}

			if (families.FirstOrDefault(q => q.ViewFamily == ViewFamily.Sheet) != null)
			{
				return ViewSheet.Create(document, ElementId.InvalidElementId);
			}

			var threeDimensional = families.FirstOrDefault(q => q.ViewFamily == ViewFamily.ThreeDimensional);
			if (threeDimensional == null)
			{
				throw new InvalidOperationException();
			}

			return View3D.CreateIsometric(document, threeDimensional.Id);
		}

		/// <summary>
		/// Activates the view and exports it as a PNG at 72 DPI and the given pixel size, to a temp
		/// file named with a new GUID. It then loads and compresses the image and returns its
		/// bytes. The finally block deletes the temp file and then calls
		/// DeleteJalsaBexDraftingView, whether or not the export succeeded.
		/// </summary>
		public static byte[] GetViewImage(UIDocument document, View view, ExportRange exportRange, int pixelSize)
		{
			ImageExportOptions imageExportOptions = null;
			try
			{
				ActivateAndRefreshView(document, view);
				imageExportOptions = new ImageExportOptions();
				imageExportOptions.ExportRange = exportRange;
				imageExportOptions.HLRandWFViewsFileType = ImageFileType.PNG;
				imageExportOptions.ImageResolution = ImageResolution.DPI_72;
				imageExportOptions.ShadowViewsFileType = ImageFileType.PNG;
				imageExportOptions.HLRandWFViewsFileType = ImageFileType.PNG;
				imageExportOptions.PixelSize = pixelSize;
				var filePath = Path.GetTempPath();
				filePath = Path.Combine(filePath, Guid.NewGuid().ToString());
				filePath = Path.ChangeExtension(filePath, "PNG");
				imageExportOptions.FilePath = filePath;
				document.Document.ExportImage(imageExportOptions);
				// The using declarations dispose both images when the try block ends, before
				// finally runs, so the file handle is released before File.Delete.
				using var image = Image.FromFile(imageExportOptions.FilePath);
				using var compressedImage = ImageCompressor.CompressImage(image);
				return compressedImage.ToArray();
			}
			finally
			{
				// Null when a failure came before the options object was assigned, for example
				// inside ActivateAndRefreshView.
				if (imageExportOptions != null)
				{
					File.Delete(imageExportOptions.FilePath);
				}
				DeleteJalsaBexDraftingView(document);
			}
		}

		/// <summary>
		/// Temporarily isolates the ids in the active view and unhides them and their categories.
		/// It then zooms the matching open UIView to fit, and skips the zoom if the view is not
		/// open in a UIView.
		/// </summary>
		public static void ZoomToAndIsolateElements(UIDocument document, List<ElementId> selectedElementIds)
		{
			var view = document.ActiveView;
			view.IsolateElementsTemporary(selectedElementIds);
			ModifyElementVisibilityByElementAndCategory(document.Document, view, selectedElementIds, true);
			var uiView = document
				.GetOpenUIViews()
				.FirstOrDefault(uiView => uiView.ViewId.Equals(view.Id));

			uiView?.ZoomToFit();
		}

		/// <summary>
		/// Leaves views that use a view template untouched. Otherwise it sets shaded coordination
		/// display, hides analytical categories, makes every category that allows visibility
		/// control visible, and turns off temporary hide/isolate.
		/// </summary>
		private static void SetDefaultViewVisibilityOverrides(View3D view3D)
		{
			//apply default view properties:
			//show only model elements (not showing symbolic and annotations)
			//show all disciplines: architectural, structural, mep
			//analytical model is visible only for architectural disciplines;
			if (view3D.ViewTemplateId.Value != ElementId.InvalidElementId.Value)
			{
				return;
			}

			view3D.DisplayStyle = DisplayStyle.Shading;
			view3D.Discipline = ViewDiscipline.Coordination;
			view3D.AreAnalyticalModelCategoriesHidden = true;
			foreach (Category category in view3D.Document.Settings.Categories)
			{
				if (category.get_AllowsVisibilityControl(view3D))
				{
					category.set_Visible(view3D, true);
				}
			}

			view3D.DisableTemporaryViewMode(TemporaryViewMode.TemporaryHideIsolate);
		}

		/// <summary>
		/// Returns false for null and for any non-3D view.
		/// </summary>
		public static bool IsPerspectiveView(View view)
		{
			var isPerspective = false;
			if (view != null && view.ViewType == ViewType.ThreeD)
			{
				isPerspective = ((View3D) view).IsPerspective;
			}

			return isPerspective;
		}

		public static void ActivateAndRefreshView(UIDocument document)
		{
			ActivateAndRefreshView(document, document.ActiveView);
		}

		public static void ActivateAndRefreshView(UIDocument document, View view)
		{
			document.ActiveView = view;
			document.RefreshActiveView();
		}

		/// <summary>
		/// Flattens the ids of all collections and keeps only valid Revit unique ids, so IFC-format
		/// ids are dropped here. The result is a materialized list, empty when no id qualifies.
		/// </summary>
		public static IEnumerable<Element> FindElementsFromItemsCollections(Document document,
			IList<IDocumentItemsCollection> itemsCollections, bool expandGroups)
		{
			var elements = new List<Element>();
			var uniqueIds = itemsCollections
				.SelectMany(coll => coll.ElementsId)
				.Where(GuidConverter.IsValidRevitUniqueId)
				.ToList();
			if (uniqueIds.Any())
			{
				elements.AddRange(FindElementsByUniqueIds(document, uniqueIds, expandGroups));
			}

			return elements;
		}

		private static IEnumerable<Element> FindElementsByUniqueIds(Document document, IList<string> uniqueIds,
			bool expandGroups)
		{
			// Ids that do not resolve in this document are dropped.
			var elements = uniqueIds
				.Select(document.GetElement)
				.Where(x => x != null);

			if (expandGroups)
			{
				elements = elements.SelectMany(x => GetElementsInGroupRecursive(document, x));
			}

			return elements;
		}

		/// <summary>
		/// Replaces a group with its members, recursing through nested groups; a non-group yields a
		/// one-element list. Example: group G holding element A and group H, with H holding B,
		/// yields [A, B].
		/// </summary>
		private static List<Element> GetElementsInGroupRecursive(Document document, Element startElement)
		{
			var list = new List<Element>();
			if (startElement is not Group group)
			{
				list.Add(startElement);
			}
			else
			{
				foreach (var child in group.GetMemberIds().Select(document.GetElement))
				{
					list.AddRange(GetElementsInGroupRecursive(document, child));
				}
			}

			return list;
		}

		/// <summary>
		/// Hides or unhides the elements first. It then gives the same state to the category of
		/// each element whose category exists and allows visibility control.
		/// </summary>
		private static void ModifyElementVisibilityByElementAndCategory(Document document, View view,
			List<ElementId> elementsIds, bool visible)
		{
			if (visible)
			{
				view.UnhideElements(elementsIds);
			}
			else
			{
				view.HideElements(elementsIds);
			}

			var categories = elementsIds
				.Select(x => document.GetElement(x)?.Category)
				.Where(cat => cat != null && cat.get_AllowsVisibilityControl(view))
				.ToList();

			foreach (var category in categories)
			{
				SetCategoryVisibility(category, view, visible);
			}
		}

		/// <summary>
		/// The category is changed only when its hidden state differs from the target. The parent
		/// is changed only when the child's hidden state still differs after the first step, which
		/// happens when the child itself allows no visibility control.
		/// </summary>
		private static void SetCategoryVisibility(Category category, View view, bool isVisible)
		{
			var categoryShouldBeHidden = !isVisible;
			if (category.get_AllowsVisibilityControl(view) && view.GetCategoryHidden(category) != categoryShouldBeHidden)
			{
				view.SetCategoryHidden(category, categoryShouldBeHidden);
			}

			if (category.Parent != null && category.Parent.get_AllowsVisibilityControl(view) &&
			    view.GetCategoryHidden(category) != categoryShouldBeHidden)
			{
				view.SetCategoryHidden(category.Parent, categoryShouldBeHidden);
			}
		}

		/// <summary>
		/// Hide elements by their Unique Id from Revit and IFC documents in a specified view.
		/// </summary>
		/// <param name="document">The document containing the elements</param>
		/// <param name="view">The view to hide the elements</param>
		/// <param name="elementsUniqueIds">The list of elements' unique ID</param>
		public static void HideElementsByUniqueId(Document document, View view, IList<string> elementsUniqueIds)
		{
			// Get element ids corresponding to the unique ids
			var elementsIds = elementsUniqueIds.Select(document.GetElement)
				.Where(elem => elem != null && elem.CanBeHidden(view))
				.Select(elem => elem.Id).ToList();

			// HideElements is skipped when nothing qualified; unresolved ids and elements that
			// cannot be hidden in this view were filtered out above.
			if (elementsIds.Count > 0)
			{
				view.HideElements(elementsIds);
			}
		}
		
		/// <summary>
		/// Generate a simple model of the currently hidden items of the view
		/// </summary>
		/// <param name="document">The document containing the elements</param>
		/// <param name="view">The current view containing the hidden elements</param>
		/// <returns>A model containing the unique ids of the currently hidden elements.</returns>
		public static HiddenElementsInfo GetHiddenElementsInfo(Document document, View view)
		{
			// Native Revit files export the plain UniqueId, while other files may export a
			// converted IFC id; see GetElementUniqueIdForExport.
			var nativeDocument = IsNativeRevitDocument(document);
			var hiddenElementsIds = GetHiddenElements(document, view)
				.Select(el => GetElementUniqueIdForExport(el, nativeDocument))
				.Where(id => id != null)
				.ToList();

			// The document key is built from the file name alone, without its folder.
			var listOfDocumentHiddenElements = GetDocumentItems<DocumentHiddenElements>(Path.GetFileName(document.PathName), hiddenElementsIds);
			return new HiddenElementsInfo {HiddenElements = listOfDocumentHiddenElements};
		}

		/// <summary>
		/// Get the list of hidden elements in the specified view. Will not return elements of categories that implement CategoryType.Internal or View Specific elements.
		/// </summary>
		/// <param name="document">The document containing the elements</param>
		/// <param name="view">The current view containing the elements</param>
		/// <returns>The list of elements that can be hidden in the current view and are not visible in it.</returns>
		public static IEnumerable<Element> GetHiddenElements(Document document, View view)
		{
			// View-scoped collector holding the non-type, view-independent elements currently
			// visible in the view.
			var elementsIdsVisibleInView = new FilteredElementCollector(document, view.Id)
				.WhereElementIsNotElementType()
				.WhereElementIsViewIndependent()
				.ToElementIds();
			// With nothing visible in the view, the method returns an empty list rather than every
			// hideable element.
			if (elementsIdsVisibleInView.Count == 0)
			{
				return new List<Element>();
			}
			// Exclude elements without a valid category
			var multicategoryFilter = new ElementMulticategoryFilter(new[]
			{
				new ElementId(BuiltInCategory.INVALID),
				ElementId.InvalidElementId
			}, true);

			// Lazy result: the document-wide collector is evaluated only when the caller
			// enumerates it.
			return new FilteredElementCollector(document)
				.WhereElementIsNotElementType()
				.WhereElementIsViewIndependent()
				.WherePasses(multicategoryFilter) // Ignore elements with an invalid category
				.Excluding(elementsIdsVisibleInView) // Remove the element currently visible.
				.Where(x => x.Category.CategoryType != CategoryType.Internal && x.CanBeHidden(view));
		}

		/// <summary>
		/// Sets the Revit section box active state and size.
		/// </summary>
		/// <param name="document">Application document.</param>
		/// <param name="view">Current document view.</param>
		/// <param name="sectionBox">The section box object.</param>
		public static void RestoreSectionBoxModel(Document document, View3D view, SectionBox sectionBox)
		{
			// ToRevitBoundingBox converts the external model into a Revit box for the overload
			// below.
			var boundingBoxXyz = sectionBox.ToRevitBoundingBox(document);
			RestoreSectionBoxModel(document, view, boundingBoxXyz);
		}

		/// <summary>
		/// Sets the Revit section box active state and size.
		/// </summary>
		/// <param name="document">Application document.</param>
		/// <param name="view">Current document view.</param>
		/// <param name="boundingBoxXyz">or null to deactivate the section box.</param>
		public static void RestoreSectionBoxModel(Document document, View3D view, BoundingBoxXYZ boundingBoxXyz)
		{
			// Opens its own Transaction; Revit does not allow starting one while another is
			// already open on the same document.
			using var trans = new Transaction(document);
			trans.Start("Restore section box");
			// A null box turns the section box off; otherwise the box is applied after activation.
			view.IsSectionBoxActive = boundingBoxXyz != null;
			if (view.IsSectionBoxActive)
			{
				view.SetSectionBox(boundingBoxXyz);
			}

			trans.Commit();
		}

		/// <summary>
		/// Export the section box model of the current section box used in the view.
		/// </summary>
		/// <see href="Bbox model" cref="https://knowledge.autodesk.com/search-result/caas/CloudHelp/cloudhelp/2018/ENU/Revit-API/files/GUID-130FA45F-3F5F-459C-8693-73F1D29FCCB6-htm.html"/> />
		/// <param name="document"></param>
		/// <param name="view"></param>
		public static SectionBox ExportSectionBoxModel(Document document, View3D view)
		{
			// A null view gives null; otherwise the view's section box is exported with its own
			// center.
			return view == null ? null : ExportSectionBoxModel(document, view.GetSectionBox());
		}

		/// <summary>
		/// Returns null for a disabled box. Size is the absolute extent on each axis, and the
		/// center is centerPosition or the box center. Only the Z Euler angle of the box axes, plus
		/// the project angle, is exported as the rotation in degrees.
		/// </summary>
		private static SectionBox ExportSectionBoxModel(Document document, BoundingBoxXYZ boundingBoxXyz,
			XYZ centerPosition = null)
		{
			if (!boundingBoxXyz.Enabled)
			{
				return null;
			}

			// Get Survey Point's Angle and Position
			var pos = RevitUtils.GetProjectOrigin(document);
			var projectPosition = new XYZ(pos.EastWest, pos.NorthSouth, pos.Elevation);

			var rotationFromSurveyPointToProjectPoint = Transform.CreateRotation(XYZ.BasisZ, pos.Angle);
			var transformFromSurveyPointToProjectPoint = Transform.CreateTranslation(projectPosition);

			var size = boundingBoxXyz.Max - boundingBoxXyz.Min;
			var boundingBoxGeometricalSize = new XYZ(Math.Abs(size.X), Math.Abs(size.Y), Math.Abs(size.Z));

			var centerOfBoundingBoxGeometry = centerPosition ?? boundingBoxXyz.GetCenter();

			var rotation = GeometryHelper.RotationMatrixToEulerXYZ(new g3.Matrix3d(
				CoordinateUtils.ToVectorG3(boundingBoxXyz.Transform.BasisX),
				CoordinateUtils.ToVectorG3(boundingBoxXyz.Transform.BasisY),
				CoordinateUtils.ToVectorG3(boundingBoxXyz.Transform.BasisZ), false));

			// The origin of this product works out to projectPosition + R(angle)·center, since the
			// trailing inverse rotation does not move the origin. Example: angle 90°, center (1,
			// 0, 0) and project position (10, 0, 0) give (10, 1, 0).
			var centerPositionOneSetBackToInternalOriginOfProject =
				transformFromSurveyPointToProjectPoint.Multiply(rotationFromSurveyPointToProjectPoint)
					.Multiply(Transform.CreateTranslation(centerOfBoundingBoxGeometry))
					.Multiply(rotationFromSurveyPointToProjectPoint.Inverse)
					.Origin;

			return new SectionBox
			{
				Center = centerPositionOneSetBackToInternalOriginOfProject.ToExternalPoint3D(),
				Rotation = new Point3D(0, 0, rotation.Z.ToDegrees() + pos.Angle.ToDegrees()),
				Size = boundingBoxGeometricalSize.ToExternalPoint3D()
			};
		}
		
		/// <summary>
		/// Generate a simple model of the current elements selected
		/// </summary>
		/// <param name="uiDocument">The currently opened document</param>
		/// <returns>A model containing the unique ids of the currently selected elements.</returns>
		public static SelectedElementsInfo ExportSelectedElementsModel(UIDocument uiDocument)
		{
			// Returns null when nothing is selected. Otherwise the selected ids are converted and
			// grouped by GetDocumentItems.
			var document = uiDocument.Document;
			var nativeDocument = IsNativeRevitDocument(uiDocument.Document);
			var selectedIds = uiDocument.Selection.GetElementIds();
			if (selectedIds.Count == 0)
			{
				return null;
			}

			// Selected elements in the OST_IOSInitGroups category are removed before export.
			var groupsInitialized = new FilteredElementCollector(document, selectedIds)
				.OfCategory(BuiltInCategory.OST_IOSInitGroups).ToElementIds();
			var selectedElementsIds = selectedIds.Except(groupsInitialized)
				.Select(x => GetElementUniqueIdForExport(document, x, nativeDocument))
				.Where(id => id != null).ToList();

			var listOfDocumentSelectedElements = GetDocumentItems<DocumentSelectedElements>(
				Path.GetFileName(uiDocument.Document.PathName), selectedElementsIds);
			return new SelectedElementsInfo {SelectedElements = listOfDocumentSelectedElements};
		}

		private static string GetElementUniqueIdForExport(Document document, ElementId elementId, bool isNativeRevitDocument)
		{
			// Checks both arguments with ThrowIf, then resolves the element and defers to the
			// element overload.
			ThrowIf.Argument.IsNull(() => document);
			ThrowIf.Argument.IsNull(() => elementId);
			return GetElementUniqueIdForExport(document.GetElement(elementId), isNativeRevitDocument);
		}

		/// <summary>
		/// Get the unique id of the element. In the case of BIM360 IFC based document, the IFC id will be converted to support the BIM Track system of unique identification.
		/// </summary>
		/// <param name="element"></param>
		/// <param name="isNativeRevitDocument"></param>
		/// <returns></returns>
		private static string GetElementUniqueIdForExport(Element element, bool isNativeRevitDocument)
		{
			ThrowIf.Argument.IsNull(() => element);
			// Native files return UniqueId. For other files, an IFC_GUID value selects conversion:
			// RevitIfc format when the IFC Tag holds an integer, and plain Ifc format when it does
			// not. Without an IFC_GUID value, UniqueId is returned.
			var ifcGlobalId = isNativeRevitDocument
				? null
				: element.get_Parameter(BuiltInParameter.IFC_GUID)?.AsString();
			if (ifcGlobalId == null)
			{
				// Not an IFC file. Use the standard Unique Id
				return element.UniqueId;
			}

			var ifcRevitElementId = GetIfcRevitElementId(element);
			ElementIdFormat idFormat;
			if (ifcRevitElementId != null)
			{
				idFormat = ElementIdFormat.RevitIfc;
			}
			else
			{
				idFormat = ElementIdFormat.Ifc;
			}
			return GuidConverter.Convert(ifcGlobalId, idFormat, ifcRevitElementId);
		}

		/// <summary>
		/// Reads the first "Tag" parameter in the IFC group and keeps its value only if it parses
		/// as an int, so "12345" is kept while "A-12" gives null.
		/// </summary>
		private static string GetIfcRevitElementId(Element element)
		{
			string ifcRevitElementId = null;
			var tagParameter = element.GetParameters("Tag")
				?.FirstOrDefault(x => x.Definition.GetGroupTypeId().Equals(GroupTypeId.Ifc));
			var tagValue = tagParameter?.AsString();
			if (tagValue != null && int.TryParse(tagValue, out _))
			{
				ifcRevitElementId = tagValue;
			}

			return ifcRevitElementId;
		}
		
		/// <summary>
		/// Clones the Element ids of the </see> and group them in several </see> (one by BIM model type, currently two type of id are managed: full Revit Unique Id and Long Ifc Guid).
		/// </summary>
		/// <param name="filename">The BIM model filename.</param>
		/// <param name="elementsIds">The list of BIM element ids.</param>
		/// <typeparam name="T">A class that implements the </see> type.</typeparam>
		/// <returns></returns>
		private static List<T> GetDocumentItems<T>(string filename, List<string> elementsIds) where T : class, IDocumentItemsCollection
		{
			// Each id goes to at most one group. A valid Revit unique id is kept as is, a long IFC
			// GUID is converted with the Ifc format, and ids matching neither are dropped.
			var revitUniqueIds = new List<string>();
			var ifcLongGuidIds = new List<string>();
			foreach (var elementsId in elementsIds)
			{
				if (GuidConverter.IsValidRevitUniqueId(elementsId))
				{
					revitUniqueIds.Add(elementsId);
				}
				else if (GuidConverter.IsValidLongIfcGuid(elementsId))
				{
					ifcLongGuidIds.Add(GuidConverter.Convert(elementsId, ElementIdFormat.Ifc, null));
				}
			}

			var listOfDocumentItems = new List<T>();
			// T is built by reflection through a (DocumentId, string) constructor, and a type
			// without it gives an empty list. At most two items are returned, one for each
			// non-empty group, each tagged with its own fixed identifier string.
			var constructorInfo = typeof(T).GetConstructor(new[] {typeof(DocumentId), typeof(string)});
			if (constructorInfo != null)
			{
				if (revitUniqueIds.Count > 0)
				{

					var item = (T) constructorInfo.Invoke(new object[]
						{DocumentId.CreateFromFilename(filename), "04029aa4-abf4-46b5-ae95-86c75f1e9504"});
					item.ElementsId.AddRange(revitUniqueIds);
					listOfDocumentItems.Add(item);
				}

				if (ifcLongGuidIds.Count > 0)
				{
					var item = (T) constructorInfo.Invoke(new object[]
						{DocumentId.CreateFromFilename(filename), "36ddd98e-b0bb-413d-860c-6f87e852e31c"});
					item.ElementsId.AddRange(ifcLongGuidIds);
					listOfDocumentItems.Add(item);
				}
			}

			return listOfDocumentItems;
		}

		/// <summary>
		/// Native means a .rvt or .rte extension, compared case-insensitively through ToLower.
		/// </summary>
		private static bool IsNativeRevitDocument(Document document)
		{
			return Path.GetExtension(document.PathName)?.ToLower() == ".rvt" ||
			       Path.GetExtension(document.PathName)?.ToLower() == ".rte";
		}

		/// <summary>
		/// Appends the username in parentheses unless it is null or whitespace, in which case the
		/// base name is returned.
		/// </summary>
		private static string GetViewName(string viewName, string username)
		{
			if (!string.IsNullOrWhiteSpace(username))
			{
				viewName = $"{viewName} ({username})";
			}

			return viewName;
		}

		public static void
			RemoveUnownedInstancesFromList(UIApplication uiApplication, List<FamilyInstance> listOfClashesFamilyInstances)
		{
			// Iterates over a copy so that entries can be removed from the caller's list.
			// Instances checked out by another user are removed, with the status read in the
			// active UI document.
			foreach (var familyInstance in listOfClashesFamilyInstances.ToList())
			{
				if (WorksharingUtils.GetCheckoutStatus(uiApplication.ActiveUIDocument.Document, familyInstance.Id) ==
				    CheckoutStatus.OwnedByOtherUser)
				{
					listOfClashesFamilyInstances.Remove(familyInstance);
				}
			}
		}
	}
}
