/*
 * Turns the viewports placed on one Revit sheet into Project2DSheetInstanceInput records that
 * place each view in world space, with a position in meters, XYZ Euler angles in radians, a scale
 * and optional section-box data. A lazy Initialize caches the project position, the title block
 * matching the sheet number and the supported, unrotated viewports, and the public instance
 * methods that need them call it first. Sheet-space distances between title block and viewport box
 * centers are multiplied by the view scale into model offsets and combined with the crop box.
 * Methods based on the camera need the sheet open in a UI view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Visual;
using Autodesk.Revit.UI;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.Utils;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using JalsaBex.Common.BIMModeling;
using JalsaBex.Common.Guards;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using g3;
using Point3D = JalsaBex.Common.WebAPI.Models.Model.v2.Point3D;
using SectionBox = PriraTix.JalsaBex.Data.ExternalServiceObjects.SectionBox;
using ViewType = Autodesk.Revit.DB.ViewType;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.SheetsHandling
{
    public class SheetCoordinateConverter
    {
        private readonly UIDocument uiDocument;
        private readonly Document document;
        private readonly ViewSheet sheet;

        /// <summary>
        /// Set at the end of Initialize, so the cached fields below are filled once per instance
        /// and later calls return early.
        /// </summary>
        private bool isInitialized;

        private FamilyInstance titleBlock;
        private ProjectPosition projectOrigin;
        private List<Viewport> viewports;

        /// <summary>
        /// True when any supported viewport on the sheet is rotated; those viewports are left out
        /// of the cached list and so produce no sheet instance from GetSheetInstances.
        /// </summary>
        public bool HasViewportRotation { get; private set; }

        public SheetCoordinateConverter(UIDocument uiDocument, ViewSheet sheet)
        {
            ThrowIf.Argument.IsNull(() => uiDocument);
            ThrowIf.Argument.IsNull(() => sheet);

            this.uiDocument = uiDocument;
            document = uiDocument.Document;
            this.sheet = sheet;
        }

        private void Initialize()
        {
            if (isInitialized)
            {
                return;
            }

            projectOrigin = document.GetProjectOrigin();

            // First throws InvalidOperationException when no title block in the document carries
            // this sheet's number, so every method that calls Initialize fails on such a sheet.
            titleBlock = new FilteredElementCollector(document).OfCategory(BuiltInCategory.OST_TitleBlocks)
                .OfClass(typeof(FamilyInstance)).ToElements().Cast<FamilyInstance>()
                .First(fi => fi.get_Parameter(BuiltInParameter.SHEET_NUMBER).AsString() == sheet.SheetNumber);

            viewports = sheet.GetAllViewports().Select(document.GetElement).Cast<Viewport>()
                .Where(vp => SheetUtils.IsViewSupported((View)document.GetElement(vp.ViewId))).ToList();

            // Must be computed before the next line drops rotated viewports, otherwise it would
            // always be false.
            HasViewportRotation = viewports.Any(vp => vp.Rotation != ViewportRotation.None);
            viewports = viewports.Where(vp => vp.Rotation == ViewportRotation.None).ToList();

            isInitialized = true;
        }

        /// <summary>
        /// Ranks supported viewports by the XY diagonal of their box outline, rotated ones
        /// included, and returns null when the sheet has none; it reads the sheet directly and does
        /// not need Initialize.
        /// </summary>
        public Viewport GetBiggestViewport()
        {
            return sheet.GetAllViewports().Select(document.GetElement).Cast<Viewport>().Where(vp => SheetUtils.IsViewSupported((View)document.GetElement(vp.ViewId))).OrderByDescending(GetViewportDiagonalLength2D).FirstOrDefault();
        }

        /// <summary>
        /// Uses the midpoint of the sheet's zoomed area as the reference, so it throws when the
        /// sheet is not open in a UI view; a viewport containing that point scores 0, and ties keep
        /// sheet order because OrderBy is stable.
        /// </summary>
        public Viewport GetViewPortClosestToSheetCenter()
        {
            XYZ sheetCameraPosition = GetSheetEyePosition();
            return sheet.GetAllViewports().Select(document.GetElement).Cast<Viewport>().Where(vp => SheetUtils.IsViewSupported((View)document.GetElement(vp.ViewId))).OrderBy(vp => GetDistanceBetweenCameraPositionAndViewport(vp, sheetCameraPosition)).FirstOrDefault();
        }

        private static double GetDistanceBetweenCameraPositionAndViewport(Viewport viewport, XYZ cameraPosition)
        {
            XYZ viewportMax = viewport.GetBoxOutline().MaximumPoint;
            XYZ viewportMin = viewport.GetBoxOutline().MinimumPoint;
            // The test is strict, so a point exactly on an edge falls through to the center
            // distance below.
            if (cameraPosition.X > viewportMin.X && cameraPosition.X < viewportMax.X && cameraPosition.Y > viewportMin.Y && cameraPosition.Y < viewportMax.Y)
            {
                return 0;
            }

            XYZ viewportCenter = viewport.GetBoxCenter();

            // we use X and Y only because Z have slightly different values resulting in incorrectly calculation
            return new XYZ(viewportCenter.X, viewportCenter.Y, 0).DistanceTo(cameraPosition);
        }

        public XYZ GetSheetEyePosition()
        {
            // Only an open UI view of this sheet gives zoom corners; with none,
            // InvalidOperationException is thrown.
            UIView uiView = uiDocument.GetOpenUIViews().FirstOrDefault(uiv => uiv.ViewId == sheet.Id);

            if (uiView == null)
            {
                throw new InvalidOperationException();
            }

            // corners we get are two opposite corners of the zoomed area
            XYZ cameraCorner1 = uiView.GetZoomCorners()[0];
            XYZ cameraCorner2 = uiView.GetZoomCorners()[1];

            // I use X and Y values from each corner to calculate middle position

            double eyeX = (cameraCorner1.X + cameraCorner2.X) / 2;
            double eyeY = (cameraCorner1.Y + cameraCorner2.Y) / 2;

            // Z is fixed at 0 so the result can be compared in XY with viewport centers; corners
            // (0,0) and (2,1) give (1, 0.5, 0).
            return new XYZ(eyeX, eyeY, 0);
        }

        // we use X and Y only because Z have slightly different values resulting in incorrectly calculation
        public static double GetViewportDiagonalLength2D(Viewport viewport)
        {
            // For an outline from (0,0,a) to (3,4,b) the flattened diagonal is 5 whatever a and b
            // are.
            Outline outline = viewport.GetBoxOutline();

            return new Outline(outline.MinimumPoint.SetZ(0), outline.MaximumPoint.SetZ(0)).GetDiagonalLength();
        }

        public List<Project2DSheetInstanceInput> GetSheetInstances()
        {
            Initialize();

            ElementId biggestViewportId = GetBiggestViewport()?.Id;

            // Viewports are matched to the biggest one by element id, so at most one instance gets
            // IsDefault true.
            return viewports.Select(viewport => GetSheetInstance(viewport, viewport.Id == biggestViewportId)).ToList();
        }
        
        public Project2DSheetInstanceInput GetSheetInstance(Viewport viewport, bool isDefault)
        {
            Initialize();

            View sheetView = (View)document.GetElement(viewport.ViewId);

            return GetSheetInstanceInternal(sheetView, viewport, isDefault);
        }

        /// <summary>
        /// Sheet-space gap between the camera midpoint and the viewport center, multiplied by the
        /// view scale into model length: a 0.1 ft gap on a view with scale 100 gives 10 ft. Throws
        /// like GetSheetEyePosition when the sheet is not open.
        /// </summary>
        public XYZ GetVectorFromCameraToViewportCenter(Viewport viewport)
        {
            XYZ viewportCenter = viewport.GetBoxCenter();
            View view = (View)uiDocument.Document.GetElement(viewport.ViewId);
            XYZ viewCenterInSheetCoordinates = new XYZ(viewportCenter.X, viewportCenter.Y, 0);

            return (GetSheetEyePosition() - viewCenterInSheetCoordinates) * view.Scale;
        }

        private Project2DSheetInstanceInput GetSheetInstanceInternal(View view, Viewport viewport, bool isDefault)
        {
            ViewPlan planView = view as ViewPlan;

            BoundingBoxXYZ cropBox;

            // The crop box is read while the crop is active; the transaction is disposed without a
            // Commit call, unlike CenterViewportWithinSheet.
            using (document.StartTransaction("Temporarily enable crop box"))
            {
                if (!view.CropBoxActive)
                {
                    view.CropBoxActive = true;
                }

                cropBox = view.CropBox;
            }

            XYZ rightDirection;
            XYZ upDirection;
            XYZ viewDirection;

            SectionBox sectionBox = null;

            // Direction vectors and the section box are read while the view is temporarily open
            // and kept in locals for use after it closes.
            using (uiDocument.OpenViewTemporarily(view))
            {
                rightDirection = view.RightDirection;
                upDirection = view.UpDirection;
                viewDirection = view.ViewDirection;

                if (view is ViewPlan viewPlan1)
                {
                    sectionBox = RevitHelpers.ExportSectionBoxFromViewPlan(uiDocument, viewPlan1);
                }
                else if (view is ViewSection viewSection)
                {
                    sectionBox = RevitHelpers.ExportSectionBoxFromViewSection(uiDocument, viewSection);
                }
            }

            // Sheet-space offset of the viewport from the title block center, already scaled to
            // model units, is passed through the crop box transform before being added to the crop
            // box center.
            XYZ viewOffset = GetSheetToViewportTranslationVector(view, viewport);
            // Transform sheet's translation vector with the crop box transform
            XYZ viewOffsetInCropBoxLocal = cropBox.Transform.OfVector(viewOffset);

            XYZ cropBoxCenter = cropBox.GetCenter();

            XYZ viewPoint;
            bool isPlanView = planView is not null;
            if (isPlanView)
            {
                // Plan views put the point at the top of the view range, the top clip plane's
                // level elevation plus its offset, or the offset alone when that level is not
                // found; a level at 10 ft with a 4 ft offset gives Z = 14 ft before the world
                // conversion.
                XYZ viewportWorldPoint = cropBoxCenter + viewOffsetInCropBoxLocal;

                PlanViewRange viewRange = planView.GetViewRange();
                Level topLevel = (Level)document.GetElement(viewRange.GetLevelId(PlanViewPlane.TopClipPlane));

                double topOffset = viewRange.GetOffset(PlanViewPlane.TopClipPlane);
                double elevation = (topLevel?.ProjectElevation ?? 0) + topOffset;

                XYZ projectedOrigin = viewportWorldPoint.SetZ(elevation);
                viewPoint = projectedOrigin.ToWorldCoords(document);
            }
            else
            {
                // Other views flatten the crop box center onto the plane through the view origin
                // normal to the view direction, then shift it by the offset.
                XYZ viewOrigin = view.Origin;
                Plane plane = RevitUtils.CreatePlaneByNormalAndOrigin(viewDirection, viewOrigin);
                XYZ pointOnPlane = plane.ProjectOnto(cropBoxCenter) + viewOffsetInCropBoxLocal;

                viewPoint = pointOnPlane.ToWorldCoords(document);
            }

            // Revit's ViewDirection points toward the viewer, so its negation serves as the
            // forward vector of the camera basis.
            XYZ rotation = CalculateRotationWithCameraVectors(rightDirection, viewDirection.Negate(), upDirection, isPlanView);

            // Falls back to the view name when the description parameter is missing, empty or
            // whitespace.
            string viewName = view.get_Parameter(BuiltInParameter.VIEW_DESCRIPTION)?.AsString();

            Project2DSheetInstanceInput sheetInstance = new()
            {
                Rotation = rotation.ToWebApiVector3D(),
                Scale = ExportViewScale(view),
                Position = viewPoint.ToWebApiPoint3DFeetToMeters(),
                CropBoxSize = sectionBox == null ? null : new Point3D(sectionBox.Size.X, sectionBox.Size.Y, sectionBox.Size.Z),
                CropBoxCenter = sectionBox == null ? null : new Point3D(sectionBox.Center.X, sectionBox.Center.Y, sectionBox.Center.Z),
                CropBoxRotation = sectionBox == null ? null : new Point3D(sectionBox.Rotation.X, sectionBox.Rotation.Y, sectionBox.Rotation.Z),
                IsClippingPlaneInverted = view.ViewType == ViewType.CeilingPlan, // for ceiling plans the clipping plane is inverted
                ViewUniqueId = view.UniqueId,
                ViewName = string.IsNullOrWhiteSpace(viewName) ? view.Name : viewName,
                IsDefault = isDefault
            };

            return sheetInstance;
        }

        private XYZ CalculateRotationWithCameraVectors(XYZ rightDirection, XYZ forwardDirection, XYZ upDirection, bool viewPlanOrientation)
        {
            // The project angle is converted to degrees. For plan views the rounded angle becomes
            // 360 minus itself when not negative, and if its magnitude lies strictly between 90
            // and 270 the unrounded angle changes sign: 30° tests 330 and stays 30, 150° tests 210
            // and becomes -150, -120° tests -120 and becomes 120.
            double sheetRotation = projectOrigin.Angle.ToDegrees();

            if(viewPlanOrientation)
            {
                double roundedAngle = Math.Round(sheetRotation, 5);
                if (sheetRotation >= 0)
                {
                    roundedAngle = 360 - roundedAngle;
                }
                if(Math.Abs(roundedAngle) > 90 && Math.Abs(roundedAngle) < 270)
                {
                    sheetRotation *= -1;
                }
            }
            
            // g3's Quaterniond(axis, angle) takes degrees, matching sheetRotation; in the product
            // the sheet rotation is applied after the camera basis rotation.
            Quaterniond sheetRotationQuat = new(Vector3d.AxisZ, sheetRotation);
            // With isRowMajor false the right, forward and up vectors become the matrix columns,
            // so the matrix maps camera axes onto model axes.
            Matrix3d cameraProjectionRotationMatrix = new(rightDirection.ToVectorG3(), forwardDirection.ToVectorG3(), upDirection.ToVectorG3(), isRowMajor: false);
            Quaterniond cameraProjectionRotationQuat = cameraProjectionRotationMatrix.ToQuaternion();
            Quaterniond fullCameraProjectionRotation = sheetRotationQuat * cameraProjectionRotationQuat;

            return RotationMatrixToEulerXYZ(fullCameraProjectionRotation.ToRotationMatrix());
        }
        
        /// <summary>
        /// Extracts X, Y, Z angles in radians from a rotation matrix, taking the Y angle from
        /// element [0,2]; the identity matrix gives (0,0,0).
        /// </summary>
        private static XYZ RotationMatrixToEulerXYZ(Matrix3d r)
        {
            //source: https://stackoverflow.com/questions/50581415/c-sharp-extract-euler-rotation-angles-from-3d-rotation-matrix
            double r00 = r[0, 0];
            double r01 = r[0, 1];
            double r02 = r[0, 2];
            double r11 = r[1, 1];
            double r12 = r[1, 2];
            double r21 = r[2, 1];
            double r22 = r[2, 2];

            double x;
            // Clamping keeps Asin defined when rounding pushes r02 just past ±1.
            double y = Math.Asin(MathUtil.Clamp(r02, -1.0, 1.0));
            double z;

            // Near ±1 the Y angle is about ±90° and X and Z cannot be separated, so Z is fixed at
            // 0 and the remaining turn goes into X, read from other elements.
            if (Math.Abs(r02) < 0.99999)
            {
                x = Math.Atan2(-r12, r22);
                z = Math.Atan2(-r01, r00);
            }
            else
            {
                x = Math.Atan2(r21, r11);
                z = 0;
            }

            return new XYZ(x, y, z);
        }

        private double ExportViewScale(View view)
        {
            // Model-space width covered by the sheet: a 0.841 m wide title block at view scale 100
            // gives 84.1.
            var titleBlockWidth = titleBlock.get_Parameter(BuiltInParameter.SHEET_WIDTH).AsDouble().ToMeters();
            return titleBlockWidth * view.Scale;
        }

        private XYZ GetSheetToViewportTranslationVector(View view, Viewport viewport)
        {
            XYZ viewOffsetWithinViewport = GetViewOffsetWithinViewport(view, viewport);

            XYZ sheetMiddle = titleBlock.get_BoundingBox(sheet).GetCenter();
            // Viewport center relative to the title block center on the sheet, scaled into model
            // units; subtracting it from the in-viewport offset and dropping Z gives the XY shift
            // from the sheet middle.
            XYZ viewportMiddle = (viewport.GetBoxCenter() - sheetMiddle) * view.Scale;

            XYZ offset = viewOffsetWithinViewport - viewportMiddle;
            return new XYZ(offset.X, offset.Y, 0);
        }

        private XYZ GetViewOffsetWithinViewport(View view, Viewport viewport)
        {
            // Measures how far the viewport box center moves when the crop box is replaced by
            // cropBox.Scale(10), then scales that sheet-space shift by the view scale into model
            // units. As in GetSheetInstanceInternal, the transaction is disposed without Commit.
            XYZ viewportCenter = viewport.GetBoxCenter();
            XYZ cropBoxCenter;
            using (document.StartTransaction("Get View.CropBox Offset Within Viewport"))
            {
                if (!view.CropBoxActive)
                {
                    view.CropBoxActive = true;
                }

                BoundingBoxXYZ cropBox = view.CropBox;

                view.CropBox = cropBox.Scale(10);

                cropBoxCenter = viewport.GetBoxCenter();
            }

            return (viewportCenter - cropBoxCenter).Multiply(view.Scale);
        }

        /// <summary>
        /// Calls Initialize for the title block, then moves the viewport's box center onto the
        /// title block's bounding-box center in a committed transaction.
        /// </summary>
        public void CenterViewportWithinSheet(Viewport viewport)
        {
            Initialize();

            using AutoRollbackTransaction t = document.StartTransaction("Center viewport");
            viewport.SetBoxCenter(titleBlock.get_BoundingBox(sheet).GetCenter());
            t.Commit();
        }
    }
}
