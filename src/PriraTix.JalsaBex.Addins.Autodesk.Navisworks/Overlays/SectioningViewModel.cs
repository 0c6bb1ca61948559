/*
 * Tracks the section box or clip planes of the current Navisworks viewpoint and works out which
 * pinpoint overlays lie inside the sectioned region. UpdateState refreshes Mode from the document
 * and moves the old value into PreviousMode. Update then optionally swaps geometry when the mode
 * has changed, copies the box or planes into private state, and rebuilds OverlaysInTheZone from
 * that state. The stored box, rotation and planes are replaced only by non-empty readings, so the
 * geometry of one mode can be pushed back after the user switches to the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using Autodesk.Navisworks.Api;
using ClipPlane = PriraTix.JalsaBex.Data.ExternalServiceObjects.ClipPlane;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Overlays
{
    public class SectioningViewModel
    {
        public bool Enabled { get; set; }

        public ViewpointClipMode Mode { get; set; }

        /// <summary>
        /// Mode as it was before the last ExportMode; Update compares it with Mode to detect a
        /// switch between box and planes.
        /// </summary>
        private ViewpointClipMode PreviousMode { get; set; }

        /// <summary>
        /// Last non-empty box read from the viewpoint, starting as Empty; ContainOverlay uses its
        /// center and size with BoundingBoxRotation.
        /// </summary>
        private BoundingBox3D BoundingBox { get; set; }

        private Rotation3D BoundingBoxRotation { get; set; }

        /// <summary>
        /// Stays null until ExportPlanes reads a set that is not all default; RestorePlanes and the
        /// plane test do nothing while it is null.
        /// </summary>
        private IList<ClipPlane> ClipPlanes { get; set; }

        /// <summary>
        /// Linked flag read together with the planes and handed back unchanged when the planes are
        /// restored.
        /// </summary>
        private bool ClipPlanesLinked { get; set; }

        public List<PinpointOverlay> OverlaysInTheZone { get; set; }

        public bool UpdateNeededDuringRender { get; set; }

        public SectioningViewModel()
        {
            Mode = ViewpointClipMode.None;
            PreviousMode = ViewpointClipMode.None;
            BoundingBox = BoundingBox3D.Empty;
            BoundingBoxRotation = Rotation3D.Identity;
            ClipPlanes = null;
            OverlaysInTheZone = new List<PinpointOverlay>();
        }

        /// <summary>
        /// Pushes the stored geometry for the current Mode back into the document, with planes
        /// restored using enableAll true; mode None does nothing.
        /// </summary>
        public void RestoreFromMode(Document document)
        {
            switch (Mode)
            {
                case ViewpointClipMode.Planes:
                    RestorePlanes(document, true);
                    break;
                case ViewpointClipMode.OrientedBox:
                    RestoreBox(document);
                    break;
            }
        }

        public void Update(bool restorePreviousStateIfNeeded, Document document, Viewpoint viewpoint, List<PinpointOverlay> overlays)
        {
            // Runs only when the caller asks for it and Mode differs from the value that
            // ExportMode last moved into PreviousMode.
            if (restorePreviousStateIfNeeded && Mode != PreviousMode)
            {
                ExportAndRestoreFromPreviousMode(document, viewpoint);
            }

            // Re-reads the active geometry so the overlay test uses current values; with mode None
            // nothing is read and ContainOverlay then reports every clash as inside.
            switch (Mode)
            {
                case ViewpointClipMode.OrientedBox:
                    ExportOrientedBox(viewpoint);
                    break;
                case ViewpointClipMode.Planes:
                    ExportPlanes(document, viewpoint);
                    break;
            }

            FindOverlaysInTheSectioningZone(overlays);
        }

        /// <summary>
        /// A null document disables sectioning without touching Mode or PreviousMode.
        /// </summary>
        public bool UpdateState(Document document, bool keepSectioningWhenFilteringIssues)
        {
            if (document == null)
            {
                Enabled = false;
                return Enabled;
            }

            ExportMode(document, keepSectioningWhenFilteringIssues);
            // Non-short-circuit OR on bools: for example Mode None with
            // keepSectioningWhenFilteringIssues true still gives Enabled true.
            Enabled = Mode != ViewpointClipMode.None | keepSectioningWhenFilteringIssues;
            return Enabled;
        }

        /// <summary>
        /// Saves the current box first so RestoreBox can bring it back, then pushes an empty
        /// SectionBox and re-reads the mode.
        /// </summary>
        public void ClearBox(Document document, Viewpoint viewpoint)
        {
            ExportOrientedBox(viewpoint);
            var sectionBox = new SectionBox();
            NavisworksHelpers.RestoreSectionBoxModel(document, sectionBox);
            ExportMode(document, false);
            // Overwrites the value ExportMode just set, so the next Update compares the new Mode
            // against None.
            PreviousMode = ViewpointClipMode.None;
        }

        /// <summary>
        /// In planes mode the planes are saved first so they can be restored later; the given box
        /// then replaces the stored one with no rotation.
        /// </summary>
        public void RestoreBox(Document document, Viewpoint viewpoint, BoundingBox3D boundingBox)
        {
            if (Mode == ViewpointClipMode.Planes)
            {
                ExportPlanes(document, viewpoint);
            }

            BoundingBox = boundingBox;
            BoundingBoxRotation = Rotation3D.Identity;
            RestoreBox(document);
            ExportMode(document, false);
            PreviousMode = ViewpointClipMode.None;
        }

        /// <summary>
        /// The list is cleared and rebuilt, and each overlay's inside flag is set as a side effect;
        /// an overlay repeated in the input is added only once.
        /// </summary>
        public void FindOverlaysInTheSectioningZone(List<PinpointOverlay> overlaysFromIssues)
        {
            OverlaysInTheZone.Clear();
            foreach (var overlay in overlaysFromIssues)
            {
                if (IsInsideSectioningZone(overlay))
                {
                    if (!OverlaysInTheZone.Contains(overlay)) OverlaysInTheZone.Add(overlay);
                }
                else if (OverlaysInTheZone.Contains(overlay))
                {
                    OverlaysInTheZone.Remove(overlay);
                }
            }
        }

        /// <summary>
        /// Marks every overlay as inside and empties the list, undoing any earlier classification.
        /// </summary>
        public void ResetPinpoints(List<PinpointOverlay> overlaysFromIssues)
        {
            foreach (var overlay in overlaysFromIssues)
            {
                overlay.SetInsideTheSectioningZone(true);
            }

            OverlaysInTheZone.Clear();
        }

        /// <summary>
        /// Only clash overlays count, so a non-clash overlay with the same IssueId gives false.
        /// </summary>
        public bool ContainIssue(int issueId)
        {
            return OverlaysInTheZone.Any(o => o.IssueId == issueId && o.IsClash);
        }

        private void ExportMode(Document document, bool keepSectioningWhenFilteringIssues)
        {
            PreviousMode = Mode;
            // The current mode is shifted into PreviousMode before the new one is read, which
            // Update relies on to see a switch.
            Mode = NavisworksHelpers.ExportSectioningMode(document.CurrentViewpoint.Value, keepSectioningWhenFilteringIssues);
        }

        private bool ContainOverlay(PinpointOverlay overlay)
        {
            // The flag is set to true up front; IsInsideSectioningZone overwrites it with the
            // final answer.
            overlay.SetInsideTheSectioningZone(true);

            if (Mode == ViewpointClipMode.OrientedBox)
            {
                // Moves the point into the box's local frame by subtracting the center and
                // applying the inverse rotation, then compares each axis with half the size; for
                // example size X 10 and local X 6 gives 6 > 5, so the point is outside.
                var p = overlay.Position3D - BoundingBox.Center;
                using (var transformMatrix = new Matrix3(BoundingBoxRotation.Invert()))
                {
                    p = p.Multiply(transformMatrix);
                }

                if (Math.Abs(p.X) > BoundingBox.Size.X / 2 ||
                    Math.Abs(p.Y) > BoundingBox.Size.Y / 2 ||
                    Math.Abs(p.Z) > BoundingBox.Size.Z / 2
                )
                    return false;
            }
            else if (Mode == ViewpointClipMode.Planes && ClipPlanes != null)
            {
                // The point must lie on the non-negative side of every enabled plane; planes with
                // any null direction or location component are skipped, and a distance of exactly
                // 0 counts as inside.
                foreach (var clipPlane in ClipPlanes.Where(p => p.Enabled))
                {
                    var direction = clipPlane.Direction;
                    var location = clipPlane.Location;
                    if (direction.X != null &&
                        direction.Y != null &&
                        direction.Z != null &&
                        location.X != null &&
                        location.Y != null &&
                        location.Z != null)
                    {
                        double distance = PointToPlanDistance(
                            (double)direction.X,
                            (double)direction.Y,
                            (double)direction.Z,
                            (double)location.X,
                            (double)location.Y,
                            (double)location.Z,
                            overlay.Position3D.X,
                            overlay.Position3D.Y,
                            overlay.Position3D.Z
                            );
                        if (distance < 0) return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Signed distance n·(P − P0)/|n|; for example normal (0,0,2), plane point (0,0,1) and
        /// query point (0,0,4) give D = −2, a numerator of 8 − 2 = 6, and 6/2 = 3.
        /// </summary>
        private double PointToPlanDistance(double planNormalX, double planNormalY, double planNormalZ, double planPointX, double planPointY, double planPointZ, double pointInSpaceX, double pointInSpaceY, double pointInSpaceZ)
        {
            var normalLength = Math.Sqrt(Math.Pow(planNormalX, 2) + Math.Pow(planNormalY, 2) + Math.Pow(planNormalZ, 2));
            var D = -planNormalX * planPointX - planNormalY * planPointY - planNormalZ * planPointZ;
            return (planNormalX * pointInSpaceX + planNormalY * pointInSpaceY + planNormalZ * pointInSpaceZ + D) / normalLength;
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, only clash overlays get the geometric test,
        /// standalone-viewpoint overlays are always inside, and all other overlays are outside.
        /// </summary>
        private bool IsInsideSectioningZone(PinpointOverlay overlay)
        {
            if (Mode != ViewpointClipMode.OrientedBox) overlay.SetInsideTheSectioningZone(true);

            if (overlay.IsClash && ContainOverlay(overlay) || overlay.IsAStandaloneViewpoint)
            {
                overlay.SetInsideTheSectioningZone(true);
            }
            else
            {
                overlay.SetInsideTheSectioningZone(false);
            }

            return overlay.IsInsideSectioningZone;
        }

        /// <summary>
        /// When switching to planes, the box is saved and the planes are restored enabled unless
        /// the mode was None. When switching to the box, the planes are saved, the box is filled
        /// from the viewpoint if none is stored, the planes are restored with enableAll false, and
        /// then the box is pushed.
        /// </summary>
        private void ExportAndRestoreFromPreviousMode(Document document, Viewpoint viewpoint)
        {
            if (Mode == ViewpointClipMode.Planes)
            {
                ExportOrientedBox(viewpoint);
                if (PreviousMode != ViewpointClipMode.None)
                {
                    RestorePlanes(document, true);
                }
            }
            else if (Mode == ViewpointClipMode.OrientedBox)
            {
                ExportPlanes(document, viewpoint);
                if (BoundingBox.IsEmpty)
                {
                    ExportOrientedBox(viewpoint);
                }
                RestorePlanes(document, false);
                RestoreBox(document);
            }

        }

        private void ExportLinked(Document document)
        {
            ClipPlanesLinked = NavisworksHelpers.ExportLinked(document.CurrentViewpoint.Value);
        }

        private void ExportPlanes(Document document, Viewpoint viewpoint)
        {
            ExportLinked(document);
            var clipPlanes = NavisworksHelpers.ExportEnabledClipPlanes(document, viewpoint);
            // A null result or an all-default set (every plane disabled, with zero distance and
            // zero location) leaves the stored planes in place.
            if (clipPlanes != null && !clipPlanes.All(cp => !cp.Enabled && cp.Distance == 0 && cp.Location.IsZero))
            {
                ClipPlanes = clipPlanes;
            }
        }

        private void ExportOrientedBox(Viewpoint viewpoint)
        {
            BoundingBox3D boundingBox = BoundingBox3D.Empty;
            Rotation3D rotation = Rotation3D.Identity;
            // The result is read back from the passed box and rotation objects, and only a
            // non-empty box replaces the stored pair.
            viewpoint.InternalClipPlanes.GetOrientedBox(boundingBox, rotation);

            if (!boundingBox.IsEmpty)
            {
                BoundingBox = boundingBox;
                BoundingBoxRotation = rotation;
            }
        }

        private void RestoreBox(Document document)
        {
            // A negative X size is treated as having no stored box, so nothing is pushed.
            if (BoundingBox.Size.X < 0)
            {
                return;
            }

            // The rotation is sent as Euler angles in degrees, and the center and size go through
            // GetExportablePoint3D.
            var euler = BoundingBoxRotation.ToEulerAngles();
            var sectionBox = new SectionBox
            {
                Center = NavisworksHelpers.GetExportablePoint3D(document, BoundingBox.Center),
                Rotation = new PriraTix.JalsaBex.Data.ExternalServiceObjects.Point3D(euler.X.ToDegrees(), euler.Y.ToDegrees(), euler.Z.ToDegrees()),
                Size = NavisworksHelpers.GetExportablePoint3D(document, BoundingBox.Size.ToPoint3D())
            };
            NavisworksHelpers.RestoreSectionBoxModel(document, sectionBox);
        }

        private void RestorePlanes(Document document, bool enableAll)
        {
            if (ClipPlanes != null && ClipPlanes.Count > 0)
            {
                var enabledPlanes = ClipPlanes.Select(cp => cp.Enable(enableAll)).ToList();
                // The same all-default check applies, so an all-default set is never pushed to the
                // document.
                if (!enabledPlanes.All(cp => !cp.Enabled && cp.Distance == 0 && cp.Location.IsZero))
                {
                    NavisworksHelpers.RestoreNavisworksClipPlanesModel(document, enabledPlanes, ClipPlanesLinked);
                }
            }
        }
    }
}
