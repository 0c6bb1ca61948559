/*
 * Converts the section entities in the active AutoCAD drawing to and from the view-state objects
 * SectionBox and ClipPlane, which are stored in meters. The restore methods lock the document,
 * open model space in a transaction, build Section entities, append them and commit. The export
 * methods read existing sections back into meter-based values. Lookups go through the database's
 * SectionManager, which finds Volume sections for boxes and Plane sections for clipping planes.
 * The returned Section objects are reopened by ObjectId in each caller's own transaction.
 * Restoring a box or plane set first erases every existing box and plane, so the result replaces
 * the previous sectioning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using MessageBox = System.Windows.MessageBox;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;

namespace PriraTix.JalsaBex.Addins.Autodesk.AutoCAD.Helpers
{
    /// <summary>
    /// Holds stateless helpers that all act on whichever document is active when they are called.
    /// </summary>
    public static class SectioningHelper
    {
        /// <summary>
        /// Builds a box-shaped Volume section from a stored center, size and Euler rotation in
        /// degrees, and replaces any existing sections with it.
        /// </summary>
        public static void RestoreSectionBoxIntoActiveView(SectionBox viewStateSectionBox)
        {
            // The box is rejected if any one of the three vectors is empty.
            if (viewStateSectionBox.Center.IsEmpty || viewStateSectionBox.Rotation.IsEmpty || viewStateSectionBox.Size.IsEmpty)
            {
                return; // invalid state
            }

            // The box is also rejected if all three vectors are zero at once; a zero center with a
            // non-zero size still passes.
            if (viewStateSectionBox.Center.IsZero && viewStateSectionBox.Rotation.IsZero && viewStateSectionBox.Size.IsZero)
            {
                return; // Cannot create section box with all [0]
            }

            var document = DocumentHelper.GetActiveDocument();
            // This factor scales meters to the drawing's insertion units; for a drawing in
            // millimeters it is 1000.
            var unitConversionFactor = UnitsConverter.GetConversionFactor(UnitsValue.Meters, document.Database.Insunits);
            using (document.LockDocument())
            {
                using (var transaction = document.Database.TransactionManager.StartTransaction())
                {
                    var bt = transaction.GetObject(document.Database.BlockTableId, OpenMode.ForRead) as BlockTable;
                    var space = transaction.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                    // The rotation stays in degrees here and is converted to radians only when the
                    // section is rotated.
                    var rotationInEulerDegrees = viewStateSectionBox.Rotation.ToAutoCadPoint3D();
                    var inWcsCenter = viewStateSectionBox.Center.ToAutoCadPoint3D() * unitConversionFactor;
                    var inWcsSize = viewStateSectionBox.Size.ToAutoCadPoint3D() * unitConversionFactor;
                    // Example: center (1,2,3) m and size (4,6,2) m in a millimeter drawing give
                    // center (1000,2000,3000), halfX 2000 and halfY 3000, so topRight is
                    // (3000,5000,3000) and topLeft is (-1000,5000,3000).
                    var halfX = inWcsSize.X / 2;
                    var halfY = inWcsSize.Y / 2;
                    var topRight = new Point3d(inWcsCenter.X + halfX, inWcsCenter.Y + halfY, inWcsCenter.Z); // Top-right corner
                    var topLeft = new Point3d(inWcsCenter.X - halfX, inWcsCenter.Y + halfY, inWcsCenter.Z); // Top-left corner
                    var bottomLeft = new Point3d(inWcsCenter.X - halfX, inWcsCenter.Y - halfY, inWcsCenter.Z); // Bottom-left corner
                    var bottomRight = new Point3d(inWcsCenter.X + halfX, inWcsCenter.Y - halfY, inWcsCenter.Z); // Bottom-right corner

                    // The section line runs along the top edge and has a Z-axis viewing direction;
                    // the Volume state is what GetSectionBox later matches on.
                    var section = new Section(new Point3dCollection(new[] { topRight, topLeft }), Vector3d.ZAxis) { State = SectionState.Volume };
                    // Half the Z size goes above the line and half below, so the box spans the
                    // full height around the center's Z; in the example that is 1000 each way.
                    section.SetHeight(SectionHeight.HeightAboveSectionLine, inWcsSize.Z / 2);
                    section.SetHeight(SectionHeight.HeightBelowSectionLine, inWcsSize.Z / 2);

                    var boundaryPoints = new List<Point3d>()
                    {
                        topRight,
                        topLeft,
                        bottomLeft,
                        bottomRight
                    };

                    // Each boundary vertex is overwritten in the corner order built above, but
                    // only where it differs from the stored vertex.
                    for (int i = 0; i < boundaryPoints.Count; i++)
                    {
                        if (section.Boundary[i] != boundaryPoints[i])
                        {
                            section.Boundary[i] = boundaryPoints[i];
                        }
                    }

                    // The rotation is applied about the box center after the footprint is
                    // axis-aligned, so the size and center are unaffected by it.
                    section = RotateSection(section, inWcsCenter, rotationInEulerDegrees.ToRadians());

                    // Existing boxes and planes are erased before the new section is appended, so
                    // only one box remains afterwards.
                    DeleteSectionBoxAndClippingPlanes();
                    space?.AppendEntity(section);
                    transaction.AddNewlyCreatedDBObject(section, true);

                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Fits an axis-aligned Volume section around the extents of the selected elements, without
        /// erasing sections that are already in the drawing.
        /// </summary>
        public static void RestoreSectionBoxIntoActiveView(PriraTix.JalsaBex.Addins.Common.Models.SelectedElementsInfo selectedElements)
        {
            var document = DocumentHelper.GetActiveDocument();
            using (document.LockDocument())
            {
                using (var transaction = document.Database.TransactionManager.StartTransaction())
                {
                    var bt = transaction.GetObject(document.Database.BlockTableId, OpenMode.ForRead) as BlockTable;
                    var space = transaction.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                    var visibleIds = PriraTix.JalsaBex.Addins.Autodesk.AutoCAD.Helpers.ModelObjectsHelper.GetObjectIdFromSelectedElements(selectedElements);
                    var extents = CameraInformationHelper.GetExtentsOfSelectedElements(transaction, visibleIds);

                    // Example: extents with Z from 0 to 10 give a half height of 5 and a center Z
                    // of 5, so the box covers the full Z range.
                    var halfHeight = (extents.MaxPoint.Z - extents.MinPoint.Z) / 2;
                    var center = (extents.MaxPoint.Z + extents.MinPoint.Z) / 2;

                    var minMin = new Point3d(extents.MinPoint.X, extents.MinPoint.Y, center);
                    var minMax = new Point3d(extents.MinPoint.X, extents.MaxPoint.Y, center);
                    var maxMax = new Point3d(extents.MaxPoint.X, extents.MaxPoint.Y, center);
                    var maxMin = new Point3d(extents.MaxPoint.X, extents.MinPoint.Y, center);

                    // The four corners trace the extents' footprint at the mid height.
                    var boundaryPoints = new List<Point3d>()
                    {
                        minMin,
                        minMax,
                        maxMax,
                        maxMin
                    };

                    var section = new Section(new Point3dCollection(boundaryPoints.ToArray()), Vector3d.ZAxis) { State = SectionState.Volume };
                    section.SetHeight(SectionHeight.HeightAboveSectionLine, halfHeight);
                    section.SetHeight(SectionHeight.HeightBelowSectionLine, halfHeight);

                    space?.AppendEntity(section);
                    transaction.AddNewlyCreatedDBObject(section, true);

                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Replaces all existing sections with one live Plane section per stored clip plane,
        /// converting locations from meters.
        /// </summary>
        public static void RestoreClippingPlanesIntoActiveView(IList<PriraTix.JalsaBex.Data.ExternalServiceObjects.ClipPlane> viewStateClipPlanes)
        {
            var document = DocumentHelper.GetActiveDocument();
            var activeView = document.Editor.GetCurrentView();
            var unitConversionFactor = UnitsConverter.GetConversionFactor(UnitsValue.Meters, document.Database.Insunits);
            using (var documentLock = document.LockDocument())
            {
                using (var transaction = document.Database.TransactionManager.StartTransaction())
                {
                    var bt = transaction.GetObject(document.Database.BlockTableId, OpenMode.ForRead) as BlockTable;
                    var space = transaction.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                    DeleteSectionBoxAndClippingPlanes();
                    foreach (var plane in viewStateClipPlanes)
                    {
                        // Missing direction components default to 0, 1 and 0, so a fully empty
                        // direction becomes the Y axis before negation.
                        var normalVector = new Vector3d(plane.Direction.X ?? 0, plane.Direction.Y ?? 1, plane.Direction.Z ?? 0).Negate();
                        var reference = new Vector3d(0, 0, 1);
                        // Here p is the horizontal direction of the section line, perpendicular to
                        // the normal. Example: direction (1,0,0) gives normal (-1,0,0), so p is
                        // (0,1,0) and q is (0,0,1).
                        var p = normalVector.CrossProduct(reference).GetNormal();
                        // A vertical normal is parallel to the Z reference, so the cross product
                        // is zero and the X axis is used in its place.
                        if (p == new Vector3d(0, 0, 0))
                        {
                            p = new Vector3d(1, 0, 0);
                        }

                        var q = p.CrossProduct(normalVector).GetNormal();
                        // The line extends half the current view height to each side of the
                        // location, so its total length equals the view height.
                        var len = p.MultiplyBy(activeView.Height / 2);
                        // The two endpoints are the converted location minus len and plus len, so
                        // their midpoint is the stored location; ExportClippingPlanes relies on
                        // that midpoint.
                        var clippingPlanePoints = new Point3dCollection(new[] { new Point3d((plane.Location.X ?? 0) * unitConversionFactor - len.X, (plane.Location.Y ?? 0) * unitConversionFactor - len.Y, (plane.Location.Z ?? 0) * unitConversionFactor - len.Z), new Point3d((plane.Location.X ?? 0) * unitConversionFactor + len.X, (plane.Location.Y ?? 0) * unitConversionFactor + len.Y, (plane.Location.Z ?? 0) * unitConversionFactor + len.Z) });
                        var section = new Section(clippingPlanePoints, q, normalVector);
                        // The below and above heights are taken from the new section's own bottom
                        // and top planes and scaled by the same unit factor.
                        section.SetHeight(SectionHeight.HeightBelowSectionLine, section.BottomPlane * unitConversionFactor);
                        section.SetHeight(SectionHeight.HeightAboveSectionLine, section.TopPlane * unitConversionFactor);
                        space?.AppendEntity(section);
                        transaction.AddNewlyCreatedDBObject(section, true);
                        // Live sectioning is switched on only after the section has been appended
                        // and registered with the transaction.
                        section.IsLiveSectionEnabled = true;
                    }

                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Erases every Plane and Volume section in the active drawing in a single committed
        /// transaction.
        /// </summary>
        public static void DeleteSectionBoxAndClippingPlanes()
        {
            var allSections = new List<Section>();
            allSections.AddRange(GetClippingPlanes());
            allSections.AddRange(GetSectionBox());
            var document = DocumentHelper.GetActiveDocument();
            using (var transaction = document.Database.TransactionManager.StartTransaction())
            {
                using (document.LockDocument())
                {
                    // The sections in the list were read in other transactions, so each one is
                    // reopened for write by its ObjectId before it is erased.
                    foreach (var sections in allSections)
                    {
                        var foundsection = (Section)transaction.GetObject(sections.ObjectId, OpenMode.ForWrite);
                        foundsection.Erase(); //deletes all sections
                    }

                    transaction.Commit();
                }
            }
        }

        private static List<Section> GetSectionBox()
        {
            return GetAutoCadSections(SectionState.Volume);
        }

        private static List<Section> GetClippingPlanes()
        {
            return GetAutoCadSections(SectionState.Plane);
        }

        /// <summary>
        /// Collects sections whose State matches the given one. An empty list is returned when the
        /// drawing has no section manager.
        /// </summary>
        private static List<Section> GetAutoCadSections(SectionState state)
        {
            var activeDocument = DocumentHelper.GetActiveDocument();
            var autoCadSectionBoxFound = new List<Section>();

            using (var transaction = activeDocument.Database.TransactionManager.StartTransaction())
            {
                using (activeDocument.LockDocument())
                {
                    var sectionManagerId = activeDocument.Database.SectionManagerId;

                    // Gather all sections
                    if (!sectionManagerId.IsNull)
                    {
                        var sectionManager = transaction.GetObject(activeDocument.Database.SectionManagerId, OpenMode.ForRead) as SectionManager;
                        if (sectionManager == null)
                        {
                            return autoCadSectionBoxFound;
                        }

                        foreach (ObjectId sectionId in sectionManager)
                        {
                            var section = transaction.GetObject(sectionId, OpenMode.ForRead) as Section;
                            // Entries that do not cast to Section are added to the list as well,
                            // as null.
                            if (section == null || section.State == state)
                            {
                                autoCadSectionBoxFound.Add(section);
                            }
                        }
                    }

                    return autoCadSectionBoxFound;
                }
            }
        }

        /// <summary>
        /// Converts each Plane section to a ClipPlane in meters. As an iterator, it does no work
        /// until the result is enumerated, and its transaction stays open until enumeration ends.
        /// </summary>
        public static IEnumerable<ClipPlane> ExportClippingPlanes()
        {
            var clippingPlanes = GetClippingPlanes();
            var document = DocumentHelper.GetActiveDocument();
            var unitConversionFactor = UnitsConverter.GetConversionFactor(document.Database.Insunits, UnitsValue.Meters);
            using (var transaction = document.Database.TransactionManager.StartTransaction())
            {
                foreach (Section clippingPlane in clippingPlanes)
                {
                    var section = (Section)transaction.GetObject(clippingPlane.ObjectId, OpenMode.ForRead);
                    // Only two-vertex section lines can be exported; any other shape shows a
                    // warning and is skipped.
                    if (section.Boundary.Count != 2)
                    {
                        MessageBox.Show(Resources.ClippingPlaneNot2VerticesError, Resources.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
                        continue;
                    }

                    // Negating the viewing direction reverses the negation done on restore, so a
                    // plane round-trips with its original direction.
                    var direction = section.ViewingDirection.Negate();
                    var point1 = section.Boundary[0];
                    var point2 = section.Boundary[1];
                    // The location is the midpoint of the line. Example: vertices (0,0,0) and
                    // (0,2000,0) in millimeters give (0,1000,0), which becomes (0,1,0) m.
                    var out1 = new Point3D((point1.X + point2.X) / 2, (point1.Y + point2.Y) / 2, (point1.Z + point2.Z) / 2);
                    var exportClippinPlane = new ClipPlane()
                    {
                        Direction = new Point3D(direction.X, direction.Y, direction.Z),
                        Location = out1 * unitConversionFactor,
                        Enabled = true
                    };

                    yield return exportClippinPlane;
                }
            }
        }

        /// <summary>
        /// Returns null when no Volume section exists; otherwise only the first one found is
        /// exported as center, size and rotation in meters and degrees.
        /// </summary>
        public static SectionBox ExportSectionBox()
        {
            var sectionBox = new SectionBox();

            var document = DocumentHelper.GetActiveDocument();
            var autocadSectionbox = GetSectionBox().FirstOrDefault();
            if (autocadSectionbox == null)
            {
                return null;
            }

            var unitConversionFactor = UnitsConverter.GetConversionFactor(document.Database.Insunits, UnitsValue.Meters);
            using (document.LockDocument())
            using (var transaction = document.Database.TransactionManager.StartTransaction())
            {
                autocadSectionbox = (Section)transaction.GetObject(autocadSectionbox.ObjectId, OpenMode.ForRead);
                var rotationDirectionVector = autocadSectionbox.ViewingDirection;
                var directionWidth = autocadSectionbox.Boundary[0].GetVectorTo(autocadSectionbox.Boundary[1]).GetNormal();
                var verticalDirectionVector = autocadSectionbox.VerticalDirection;
                var height = autocadSectionbox.TopPlane - autocadSectionbox.BottomPlane;
                var heightVector = autocadSectionbox.VerticalDirection.MultiplyBy(height) / 2;
                // The center is the middle of the geometric extents, shifted by half the height
                // along the vertical direction, then scaled to meters.
                var center = new Point3d(
                    (autocadSectionbox.GeometricExtents.MaxPoint.X + autocadSectionbox.GeometricExtents.MinPoint.X) / 2 + heightVector.X,
                    (autocadSectionbox.GeometricExtents.MaxPoint.Y + autocadSectionbox.GeometricExtents.MinPoint.Y) / 2 + heightVector.Y,
                    (autocadSectionbox.GeometricExtents.MaxPoint.Z + autocadSectionbox.GeometricExtents.MinPoint.Z) / 2 + heightVector.Z) * unitConversionFactor; // center
                // The rows are the line's width direction, the viewing direction and the vertical
                // direction, which together make up the box's orientation frame.
                var rotationMatrix = new g3.Matrix3d(
                    new g3.Vector3d(directionWidth.X, directionWidth.Y, directionWidth.Z), // This is the row vector for the X axis
                    new g3.Vector3d(rotationDirectionVector.X, rotationDirectionVector.Y, rotationDirectionVector.Z), // This is the row vector for the Y axis
                    new g3.Vector3d(verticalDirectionVector.X, verticalDirectionVector.Y, verticalDirectionVector.Z), // This is the row vector for the Z axis
                    true); // The vectors are rows

                // The exported rotation uses the angles of this matrix, negated and converted to
                // degrees; the angles of the transposed matrix are used only to measure the size.
                var sectionBoxRotation = GeometryHelper.RotationMatrixToEulerXYZ(rotationMatrix);
                var transposedSectionBoxRotation = GeometryHelper.RotationMatrixToEulerXYZ(rotationMatrix.Transpose());
                var boxSize = GetSectionBoxSize(autocadSectionbox, transposedSectionBoxRotation) * unitConversionFactor;
                sectionBox.Size = boxSize.ToJalsaBexPoint3D();
                sectionBox.Center = center.ToJalsaBexPoint3D();
                sectionBox.Rotation = new Point3D(-sectionBoxRotation.X.ToDegrees(), -sectionBoxRotation.Y.ToDegrees(), -sectionBoxRotation.Z.ToDegrees());
            }

            return sectionBox;
        }

        /// <summary>
        /// Rotates the section about the pivot by X, then Y, then Z, in radians. The section passed
        /// in is changed and returned.
        /// </summary>
        private static Section RotateSection(Section sectionToRotate, Point3d pointOfRotation, Point3d eulerRotationRadian)
        {
            var rotationMatrixX = Matrix3d.Rotation(eulerRotationRadian.X, Vector3d.XAxis, pointOfRotation);
            var rotationMatrixY = Matrix3d.Rotation(eulerRotationRadian.Y, Vector3d.YAxis, pointOfRotation);
            var rotationMatrixZ = Matrix3d.Rotation(eulerRotationRadian.Z, Vector3d.ZAxis, pointOfRotation);

            // The three rotations are applied in this order, and changing the order changes the
            // final orientation for the same angles.
            sectionToRotate.TransformBy(rotationMatrixX);
            sectionToRotate.TransformBy(rotationMatrixY);
            sectionToRotate.TransformBy(rotationMatrixZ);
            return sectionToRotate;
        }

        /// <summary>
        /// Measures the box by temporarily un-rotating it about the midpoint of its first two
        /// boundary vertices and reading its axis-aligned extents.
        /// </summary>
        private static Point3d GetSectionBoxSize(Section autoCadSectionBox, Point3d transposedEulerAngles)
        {
            Point3d realWorldSize;
            using (var transaction = DocumentHelper.GetActiveDocument().Database.TransactionManager.StartTransaction())
            {
                var eulerAnglesToZero = new Point3d(-transposedEulerAngles.X, -transposedEulerAngles.Y, -transposedEulerAngles.Z);
                var autoCadSectionBoxCenter = new Point3d((autoCadSectionBox.Boundary[0].X + autoCadSectionBox.Boundary[1].X) / 2, (autoCadSectionBox.Boundary[0].Y + autoCadSectionBox.Boundary[1].Y) / 2, (autoCadSectionBox.Boundary[0].Z + autoCadSectionBox.Boundary[1].Z) / 2);
                // The transaction is never committed, so disposing it aborts the change and the
                // temporary rotation is undone.
                var autoCadSectionBoxToRotate = (Section)transaction.GetObject(autoCadSectionBox.ObjectId, OpenMode.ForWrite);

                // We need to temp rotate back to 0 -> this turns out to be the exact opposite to use.
                // Rotating 0 is very unpractical as you dont know the height of the vector then.
                autoCadSectionBoxToRotate = RotateSection(autoCadSectionBoxToRotate, autoCadSectionBoxCenter, eulerAnglesToZero);

                // Find min and max bounds.
                var autocadSectionBoxExtents = autoCadSectionBoxToRotate.GeometricExtents;
                // The size is the extents' diagonal, measured after the box has been brought back
                // to axis alignment.
                var size = autocadSectionBoxExtents.MaxPoint - autocadSectionBoxExtents.MinPoint;

                // Adjust the size vector to include the height direction
                var verticalVector = autoCadSectionBoxToRotate.VerticalDirection;
                // These are the above-line and below-line heights, expressed as vectors along the
                // section's vertical direction.
                var topDistance = verticalVector.MultiplyBy(autoCadSectionBoxToRotate.Height(SectionHeight.HeightAboveSectionLine));
                var bottomDistance = verticalVector.MultiplyBy(autoCadSectionBoxToRotate.Height(SectionHeight.HeightBelowSectionLine));
                // Both height vectors are added to the extents diagonal, so the vertical span is
                // counted in the size.
                var finalSize = size.Add(topDistance).Add(bottomDistance);
                realWorldSize = new Point3d(finalSize.X, finalSize.Y, finalSize.Z);
            }

            return realWorldSize;
        }
    }
}
