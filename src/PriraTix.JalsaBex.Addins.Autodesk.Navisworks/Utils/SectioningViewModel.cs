/*
 * Tracks the sectioning state of the current Navisworks viewpoint and decides which issue pinpoint
 * overlays lie inside it. State is read from the viewpoint into private fields (mode, oriented box
 * and rotation, clip planes and their linked flag) and written back through NavisworksHelpers when
 * the user switches between box and plane sectioning. UpdateState or the clear/restore methods
 * refresh Mode, while PreviousMode keeps the value it had before. Update compares the two to carry
 * stored geometry across a mode change, then re-reads the current geometry and reclassifies every
 * overlay. Each overlay's inside flag is set as a side effect, and ContainIssue queries the
 * resulting list.
 */
using PriraTix.JalsaBex.Addins.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Navisworks.Api;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Utils;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Overlays;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using Point3D = Autodesk.Navisworks.Api.Point3D;
using ClipPlane = PriraTix.JalsaBex.Data.ExternalServiceObjects.ClipPlane;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Utils
{
    public class SectioningViewModel
    {
        public bool Enabled { get; set; }

        private ViewpointClipMode Mode { get; set; }

        public bool UpdateNeededDuringRender { get; set; }
        /// <summary>
        /// Rebuilt on each Update, and emptied by ResetPinpoints, to hold the overlays judged
        /// inside the current box or planes.
        /// </summary>
        private List<PinpointOverlay> OverlaysInTheZone { get; set; } = new List<PinpointOverlay>();
        /// <summary>
        /// Mode as it was before the latest ExportMode call; Update compares it with Mode to detect
        /// a switch.
        /// </summary>
        private ViewpointClipMode PreviousMode { get; set; }
        private BoundingBox3D BoundingBox { get; set; } = BoundingBox3D.Empty;
        private Rotation3D BoundingBoxRotation { get; set; } = Rotation3D.Identity;
        /// <summary>
        /// Stays null until ExportPlanes first reads a usable set of planes, and
        /// IsPointInsideClipPlanes treats null as no clipping.
        /// </summary>
        private IList<ClipPlane> ClipPlanes { get; set; } = null;
        private bool ClipPlanesLinked { get; set; } = false;

        /// <summary>
        /// Writes the stored geometry for the current mode back to the document, re-enabling all
        /// stored planes in plane mode; mode None writes nothing.
        /// </summary>
        public void RestoreFromMode(Document document)
        {
            switch (this.Mode)
            {
                case ViewpointClipMode.Box:
                    this.RestoreBox(document);
                    break;
                case ViewpointClipMode.Planes:
                    this.RestorePlanes(document, true);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// With restore requested and a mode change since the last export, the old mode's geometry
        /// is captured and reapplied first. The current mode's geometry is then re-read and the
        /// overlays are reclassified against it.
        /// </summary>
        public void Update(bool restorePreviousStateIfNeeded, Document document, Viewpoint viewpoint, List<PinpointOverlay> overlays)
        {
            if (restorePreviousStateIfNeeded)
            {
                if (this.Mode != this.PreviousMode)
                {
                    this.ExportAndRestoreFromPreviousMode(document, viewpoint);
                }
            }

            switch (this.Mode)
            {
                case ViewpointClipMode.None:
                    break;
                case ViewpointClipMode.Box:
                    this.ExportOrientedBox(viewpoint);
                    break;
                case ViewpointClipMode.Planes:
                    this.ExportPlanes(document, viewpoint);
                    break;
                default:
                    break;
            }

            this.FindOverlaysInTheSectioningZone(overlays);
        }

        /// <summary>
        /// A null document disables sectioning without reading a mode; otherwise it stays enabled
        /// when any clip mode is active or when the caller asks to keep sectioning while filtering
        /// issues.
        /// </summary>
        public bool UpdateState(Document document, bool keepSectioningWhenFilteringIssues)
        {
            if (document is null)
            {
                this.Enabled = false;
                return this.Enabled;
            }

            this.ExportMode(document, keepSectioningWhenFilteringIssues);
            this.Enabled = this.Mode != ViewpointClipMode.None || keepSectioningWhenFilteringIssues;
            return this.Enabled;
        }

        /// <summary>
        /// The current box is captured before an empty SectionBox clears it from the model, so it
        /// can be restored later.
        /// </summary>
        public void ClearBox(Document document, Viewpoint viewpoint)
        {
            this.ExportOrientedBox(viewpoint);
            NavisworksHelpers.RestoreSectionBoxModel(document, new SectionBox());

            // Re-reading the mode after the clear, then forcing PreviousMode to None, makes the
            // next restoring Update treat any active mode as a change.
            this.ExportMode(document, false);
            this.PreviousMode = ViewpointClipMode.None;
        }

        /// <summary>
        /// Existing planes are saved first so that switching back to plane mode can restore them;
        /// the given box then replaces the stored one with no rotation.
        /// </summary>
        public void RestoreBox(Document document, Viewpoint viewpoint, BoundingBox3D boundingBox)
        {
            if (this.Mode == ViewpointClipMode.Planes)
            {
                this.ExportPlanes(document, viewpoint);
            }

            this.BoundingBox = boundingBox;
            this.BoundingBoxRotation = Rotation3D.Identity;
            this.RestoreBox(document);

            this.ExportMode(document, false);
            this.PreviousMode = ViewpointClipMode.None;
        }

        /// <summary>
        /// Each overlay's inside flag is also updated as a side effect. An overlay passed twice is
        /// still stored once.
        /// </summary>
        private void FindOverlaysInTheSectioningZone(List<PinpointOverlay> overlaysFromIssues)
        {
            this.OverlaysInTheZone.Clear();
            foreach (var overlay in overlaysFromIssues)
            {
                if (this.IsInsideSectioningZone(overlay))
                {
                    if (!this.OverlaysInTheZone.Contains(overlay))
                    {
                        this.OverlaysInTheZone.Add(overlay);
                    }
                }
                else
                {
                    if (this.OverlaysInTheZone.Contains(overlay))
                    {
                        this.OverlaysInTheZone.Remove(overlay);
                    }
                }
            }
        }

        /// <summary>
        /// Every overlay is marked inside again, which shows all pinpoints as when no sectioning
        /// applies.
        /// </summary>
        public void ResetPinpoints(List<PinpointOverlay> overlaysFromIssues)
        {
            foreach (var overlay in overlaysFromIssues)
            {
                overlay.SetInsideTheSectioningZone(true);
            }
            this.OverlaysInTheZone.Clear();
        }

        public bool ContainIssue(int issueId)
        {
            // True only when a clash overlay with this issue id was found inside the zone on the
            // last Update.
            return this.OverlaysInTheZone.Any(o => o.IssueId == issueId && o.IsClash == true); // We only want Clashes. As we have not added support for other object overlayds e.g Standalone Viewpoint, or Temporary Pins for Sectioning yet
        }

        private void ExportMode(Document document, bool keepSectioningWhenFilteringIssues)
        {
            // PreviousMode has to be saved before Mode is overwritten, or Update could never
            // detect a switch.
            this.PreviousMode = this.Mode;
            this.Mode = NavisworksHelpers.ExportSectioningMode(document.CurrentViewpoint.Value, keepSectioningWhenFilteringIssues);
        }
        /// <summary>
        /// Box and plane modes test the overlay's 3D position; any other mode counts every overlay
        /// as contained.
        /// </summary>
        private bool ContainOverlay(PinpointOverlay overlay)
        {
            overlay.SetInsideTheSectioningZone(true); //Overlay is inside the Zone by defaut
            if (this.Mode == ViewpointClipMode.Box)
            {
                return this.IsPointInsideSectionBox(overlay.Position3D);
            }
            else if (this.Mode == ViewpointClipMode.Planes)
            {
                return this.IsPointInsideClipPlanes(overlay.Position3D);
            }

            return true;
        }

        /// <summary>
        /// The offset from the box centre is rotated by the inverse box rotation into the box's own
        /// axes and compared with half of each size. Example: size (10, 4, 2), centre at origin, no
        /// rotation, point (4, 1, 1) gives 4 ≤ 5, 1 ≤ 2, 1 ≤ 1, so inside.
        /// </summary>
        private bool IsPointInsideSectionBox(Point3D position)
        {
            Vector3D offsetPoint = position - this.BoundingBox.Center;
            using (var invertedRotationMatrix = new Matrix3(this.BoundingBoxRotation.Invert()))
            {
                offsetPoint = offsetPoint.Multiply(invertedRotationMatrix);
            }

            return Math.Abs(offsetPoint.X) <= this.BoundingBox.Size.X / 2
                && Math.Abs(offsetPoint.Y) <= this.BoundingBox.Size.Y / 2
                && Math.Abs(offsetPoint.Z) <= this.BoundingBox.Size.Z / 2;
        }

        /// <summary>
        /// Only enabled planes whose direction and location both have all three coordinates are
        /// tested; the first plane giving a negative distance marks the point as outside.
        /// </summary>
        private bool IsPointInsideClipPlanes(Point3D position)
        {
            if (this.ClipPlanes == null)
            {
                return true;
            }

            foreach (var clipPlane in this.ClipPlanes.Where(p => p.Enabled == true))
            {
                if (clipPlane.Direction.X != null && clipPlane.Direction.Y != null && clipPlane.Direction.Z != null && clipPlane.Location.X != null && clipPlane.Location.Y != null && clipPlane.Location.Z != null)
                {
                    //Get the PointToPlanDistance
                    double distance = this.PointToPlanDistance((double)clipPlane.Direction.X, (double)clipPlane.Direction.Y, (double)clipPlane.Direction.Z, (double)clipPlane.Location.X, (double)clipPlane.Location.Y, (double)clipPlane.Location.Z, position.X, position.Y, position.Z);

                    //if the distance is less than 0 it means the location of the overlay is behind the clipplane location, if we keep all points inside the Clipplane instead of cutting all the plane, all overlay a behinds the clipping plane will still appear.
                    if (distance < 0)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the dot product of the normal and the point plus the plane offset A divided by
        /// the normal's length. Example with unit normal (0, 0, 1) through (0, 0, 5) and a point at
        /// z = 3: A = -5, so the result is 3 - 5 = -2, which is behind the plane.
        /// </summary>
        private double PointToPlanDistance(double planNormalX, double planNormalY, double planNormalZ, double planPointX, double planPointY, double planPointZ, double pointInSpaceX, double pointInSpaceY, double pointInSpaceZ)
        {
            var distance = Math.Sqrt(Math.Pow(planNormalX, 2) + Math.Pow(planNormalY, 2) + Math.Pow(planNormalZ, 2));
            var A = -1 * planNormalX * planPointX - planNormalY * planPointY - planNormalZ * planPointZ;
            return planNormalX * pointInSpaceX + planNormalY * pointInSpaceY + planNormalZ * pointInSpaceZ + A / distance;
        }

        /// <summary>
        /// A clash overlay is inside only when ContainOverlay accepts it. A standalone viewpoint is
        /// always inside, and every other overlay is outside.
        /// </summary>
        private bool IsInsideSectioningZone(PinpointOverlay overlay)
        {
            if (this.Mode != ViewpointClipMode.Box)
            {
                overlay.SetInsideTheSectioningZone(true);
            }

            if ((overlay.IsClash == true && this.ContainOverlay(overlay)) || overlay.IsAStandaloneViewpoint == true)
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
        /// On a switch to planes, the box is captured and stored planes are reapplied, all enabled,
        /// unless the previous mode was None. On a switch to box, the planes are captured and
        /// reapplied with enableAll false, a box is read if none is stored, and the box is applied.
        /// </summary>
        private void ExportAndRestoreFromPreviousMode(Document document, Viewpoint viewpoint)
        {
            if (this.Mode == ViewpointClipMode.Planes)
            {
                this.ExportOrientedBox(viewpoint);

                if (this.PreviousMode != ViewpointClipMode.None)
                {
                    this.RestorePlanes(document, true);
                }
            }
            else
                if (this.Mode == ViewpointClipMode.Box)
            {
                this.ExportPlanes(document, viewpoint);

                if (this.BoundingBox.IsEmpty)
                {
                    this.ExportOrientedBox(viewpoint);
                }

                this.RestorePlanes(document, false);
                this.RestoreBox(document);
            }
        }

        private void ExportLinked(Document document)
        {
            this.ClipPlanesLinked = NavisworksHelpers.ExportLinked(document.CurrentViewpoint.Value);
        }

        /// <summary>
        /// The stored planes are kept when the helper returns null or when every plane is disabled
        /// with zero distance and zero location. Because All is true on an empty list, an empty
        /// result also leaves them in place.
        /// </summary>
        private void ExportPlanes(Document document, Viewpoint viewpoint)
        {
            this.ExportLinked(document);

            var clipPlanes = NavisworksHelpers.ExportEnabledClipPlanes(document, viewpoint);
            if (clipPlanes != null)
            {
                if (!clipPlanes.All(cp => !cp.Enabled && cp.Distance == 0 && cp.Location.IsZero))
                {
                    this.ClipPlanes = clipPlanes;
                }
            }
        }

        /// <summary>
        /// When the viewpoint reports an empty oriented box, the previously stored box and rotation
        /// are kept.
        /// </summary>
        private void ExportOrientedBox(Viewpoint viewpoint)
        {
            BoundingBox3D orientedBox = BoundingBox3D.Empty;
            Rotation3D boundingBoxRotation = Rotation3D.Identity;
            viewpoint.ClipPlanes.GetOrientedBox(orientedBox, boundingBoxRotation);

            if (!orientedBox.IsEmpty)
            {
                this.BoundingBox = orientedBox;
                this.BoundingBoxRotation = boundingBoxRotation;
            }
        }

        private void RestoreBox(Document document)
        {
            // A negative width means no usable box is stored, so nothing is written.
            if (this.BoundingBox.Size.X < 0)
            {
                return;
            }

            // The rotation is sent as Euler angles converted to degrees; the centre and size go
            // through GetExportablePoint3D.
            EulerAngleResult euler = this.BoundingBoxRotation.ToEulerAngles();

            var sectionBox = new SectionBox
            {
                Center = NavisworksHelpers.GetExportablePoint3D(document, this.BoundingBox.Center),
                Rotation = new PriraTix.JalsaBex.Data.ExternalServiceObjects.Point3D(euler.X.ToDegrees(), euler.Y.ToDegrees(), euler.Z.ToDegrees()),
                Size = NavisworksHelpers.GetExportablePoint3D(document, this.BoundingBox.Size.ToPoint3D())
            };

            NavisworksHelpers.RestoreSectionBoxModel(document, sectionBox);
        }

        private void RestorePlanes(Document document, bool enableAll)
        {
            if (this.ClipPlanes != null && this.ClipPlanes.Count > 0)
            {
                // Each stored plane's Enable result is passed with enableAll. Nothing is written
                // when all results are disabled, zero-distance planes at the origin.
                var clipPlanes = this.ClipPlanes.Select(cp => cp.Enable(enableAll)).ToList();

                if (!clipPlanes.All(cp => !cp.Enabled && cp.Distance == 0 && cp.Location.IsZero))
                {
                    NavisworksHelpers.RestoreNavisworksClipPlanesModel(document, clipPlanes, this.ClipPlanesLinked);
                }
            }
        }
    }
}
