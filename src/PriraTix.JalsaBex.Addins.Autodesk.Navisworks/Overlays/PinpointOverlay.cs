/*
 * Draws one issue marker on the Navisworks view: a filled circle for a clash, or a teardrop with a
 * bitmap for a viewpoint. SetPosition stores the world point and projects it to screen
 * coordinates. DrawOnView draws only when that projection succeeded. Identity rests on UniqueId,
 * which BuildUniqueId derives from the type, issue id and viewpoint id. A viewpoint marker may be
 * linked to another pinpoint through AssociatedPinpoint, and the sectioning flag is kept in step
 * across that link.
 */
using System;
using System.Drawing;
using Autodesk.Navisworks.Api;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using PriraTix.JalsaBex.Addins.Common.Models;
using Application = Autodesk.Navisworks.Api.Application;
using Color = Autodesk.Navisworks.Api.Color;
using Point2D = Autodesk.Navisworks.Api.Point2D;
using Point3D = PriraTix.JalsaBex.Data.ExternalServiceObjects.Point3D;
using Graphics = Autodesk.Navisworks.Api.Graphics;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Overlays
{
    public sealed class PinpointOverlay : Overlay, IEquatable<PinpointOverlay>
    {
        #region Constants

        /// <summary>
        /// The fill is drawn at this alpha unless the mouse is over the marker, in which case it is
        /// drawn fully opaque.
        /// </summary>
        private const double DEFAULT_FILL_COLOR_ALPHA = 0.6;
        private const int DEFAULT_RADIUS = 15;
        private const int DEFAULT_OUTLINETHICKNESS = 1;

        #endregion
        #region Static

        /// <summary>
        /// The bitmap is registered with the application once when the type is initialised, and
        /// every instance draws with the same id.
        /// </summary>
        private static readonly Bitmap ViewpointBitmap = Resources.viewpoint;
        private static readonly int ViewpointBitmapId = Application.RegisterBitmap(ViewpointBitmap);

        #endregion

        #region Public Properties

        public OverlayTypes OverlayType { get; set; }
        public string UniqueId { get; set; }
        public int IssueId { get; set; }
        public int Number { get; set; }
        public string ToolTipText { get; set; }
        public bool IsSelected { get; set; }
        public bool IsUnderMouse { get; set; }
        public bool IsInsideSectioningZone { get; set; }
        public int? ViewpointId { get; set; }
        public PinpointOverlay AssociatedPinpoint { get; set; }

        #endregion

        #region Constructors

        public PinpointOverlay(string uniqueId, int issueId, int number, string toolTipText, Color fillColor,
            OverlayTypes overlayType, int? viewpointId)
        {
            UniqueId = uniqueId;
            IssueId = issueId;
            Number = number;
            ToolTipText = toolTipText;
            SetFillColor(fillColor, false);
            OverlayType = overlayType;
            ViewpointId = viewpointId;

            ResetDrawStateToDefault();

            // A depth of -1 means "not projected", the same value SetPosition uses when projection
            // fails.
            Depth = -1.0;
            IsInsideSectioningZone = true;
            AssociatedPinpoint = null;

            FillColorAlpha = DEFAULT_FILL_COLOR_ALPHA;
            OutlineColor = Color.White;
            Radius = DEFAULT_RADIUS;
            OutlineThickness = DEFAULT_OUTLINETHICKNESS;
            // With the defaults this is (int)(15 + 1 / 2.0) = (int)15.5 = 15.
            OverallRadius = (int) (Radius + (OutlineThickness / 2.0));
        }

        #endregion

        #region Public Methods

        public bool CanBeDrawn => Position3D != null;

        public bool IsInsideTheView => Position2D != null;

        public bool IsClash => OverlayType == OverlayTypes.Clash;

        public bool IsViewpoint => OverlayType == OverlayTypes.Viewpoint;

        /// <summary>
        /// Equality compares UniqueId only, so two markers with the same type, issue and viewpoint
        /// are equal whatever their position or state.
        /// </summary>
        public bool Equals(PinpointOverlay other)
        {
            return other != null && other.UniqueId == UniqueId;
        }

        /// <summary>
        /// Returns false without changing anything if the point is empty or lacks any coordinate.
        /// Otherwise the 3D position is stored even when projection then fails. A null view or a
        /// failed projection clears the 2D position and resets depth to -1.
        /// </summary>
        public bool SetPosition(View view, Point3D positionInWorldCoordinates)
        {
            if (positionInWorldCoordinates.IsEmpty || !positionInWorldCoordinates.X.HasValue ||
                !positionInWorldCoordinates.Y.HasValue || !positionInWorldCoordinates.Z.HasValue)
                return false;

            Update3DPosition(NavisworksHelpers.GetNavisworksPoint3D(positionInWorldCoordinates));

            var projectResult = view?.ProjectPoint(Position3D, InTarget: true, IsReportedInOpenGLWorldCoordinate: true);
            if (projectResult == null)
            {
                Clear2DPosition();
                Depth = -1.0;
                return false;
            }

            Update2DPosition(projectResult.X, projectResult.Y);
            Depth = projectResult.Depth;
            return true;
        }

        /// <summary>
        /// Use with the equation that follows
        /// https://engineering.stackexchange.com/a/34410
        /// </summary>
        public double DistanceFromMouseInScreenCoordinates(int x, int y)
        {
            if (Position2D == null)
                return -1;

            return Math.Sqrt(Math.Pow(Position2D.X - x, 2) + Math.Pow(Position2D.Y - y, 2));
        }

        public void ResetDrawStateToDefault()
        {
            IsSelected = false;
            IsUnderMouse = false;
        }

        /// <summary>
        /// A null viewpoint id interpolates as empty, so (Clash, 42, null) gives "Clash:42:" and
        /// (Viewpoint, 42, 3) gives "Viewpoint:42:3".
        /// </summary>
        public static string BuildUniqueId(OverlayTypes type, int issueId, int? viewpointId)
        {
            return type == OverlayTypes.Viewpoint
                ? $"Viewpoint:{issueId}:{viewpointId}"
                : $"Clash:{issueId}:{viewpointId}";
        }

        /// <summary>
        /// The flag is copied to the associated pinpoint one level only; that pinpoint's own
        /// association is not followed.
        /// </summary>
        public void SetInsideTheSectioningZone(bool isInside)
        {
            IsInsideSectioningZone = isInside;
            if (AssociatedPinpoint != null)
            {
                AssociatedPinpoint.IsInsideSectioningZone = isInside;
            }
        }

        /// <summary>
        /// A viewpoint marker counts as standalone only when it has no associated pinpoint.
        /// </summary>
        public bool IsAStandaloneViewpoint => IsViewpoint && AssociatedPinpoint == null;

        #endregion

        #region Static Methods

        /// <summary>
        /// For example, (7, "Leak") gives "7 - Leak".
        /// </summary>
        public static string BuildToolTipText(int issueNumber, string issueTitle)
        {
            return $"{issueNumber} - {issueTitle}";
        }

        /// <summary>
        /// Nothing is drawn until SetPosition has produced a screen position; overlay types other
        /// than Viewpoint and Clash draw nothing.
        /// </summary>
        public override void DrawOnView(Graphics graphics)
        {
            if (!IsInsideTheView)
                return;

            switch (OverlayType)
            {
                case OverlayTypes.Viewpoint:
                    DrawViewpoint(graphics);
                    break;
                case OverlayTypes.Clash:
                    DrawClash(graphics);
                    break;
            }
        }

        #endregion

        #region Private Methods

        private void DrawClash(Graphics graphics)
        {
            try
            {
                if (!IsInsideTheView && FillColor != null)
                    return;

                graphics.Color(FillColor, IsUnderMouse ? 1.0 : FillColorAlpha);
                graphics.Circle(Position2D, Radius, true);

                // A selected marker gets three times the outline width, 3 with the default
                // thickness.
                graphics.LineWidth(IsSelected ? OutlineThickness * 3 : OutlineThickness);
                graphics.Color(OutlineColor, FillColorAlpha);
                graphics.Circle(Position2D, Radius, false);
            }
            catch (Exception)
            {
                // Do nothing, but prevents Navisworks from crashing
            }
        }

        private void DrawViewpoint(Graphics graphics)
        {
            Point2D node1 = null;
            Point2D node2 = null;
            Point2D node3 = null;
            Point2D imagePosition = null;
            try
            {
                if (!IsInsideTheView && FillColor != null)
                    return;

                // The base nodes sit half a radius either side of the anchor and node3 sits two
                // radii from it. With Radius 15 at (100, 100), node1 is (92.5, 86.5), node2 is
                // (107.5, 86.5) and node3 is (100, 70).
                node1 = new Point2D(Position2D.X - Radius / 2.0, Position2D.Y - Radius + (Radius / 10.0));
                node2 = new Point2D(Position2D.X + Radius / 2.0, Position2D.Y - Radius + (Radius / 10.0));
                node3 = new Point2D(Position2D.X, Position2D.Y - (Radius * 2.0));

                graphics.LineWidth(OutlineThickness);

                graphics.Color(FillColor, IsUnderMouse ? 1.0 : FillColorAlpha);
                graphics.Arc(Position2D, node2, node1, true);
                graphics.Triangle(Position2D, node1, node2, true);
                graphics.Triangle(node1, node2, node3, true);

                //Bitmap drawing. It will always be white
                graphics.Color(Color.White, 1.0);
                // Offsets by half the bitmap size so the bitmap is centred on the anchor point.
                imagePosition = new Point2D(Position2D.X - ViewpointBitmap.Width / 2.0,
                    Position2D.Y - ViewpointBitmap.Height / 2.0);
                graphics.Bitmap(ViewpointBitmapId, imagePosition, (uint) ViewpointBitmap.Width,
                    (uint) ViewpointBitmap.Height, 1);
            }
            finally
            {
                //We do not dispose the bitmap
                imagePosition?.Dispose();
                // The finally block disposes every Point2D created above, including after an
                // exception; unlike DrawClash there is no catch, so exceptions still propagate.
                node1?.Dispose();
                node2?.Dispose();
                node3?.Dispose();
            }
        }

        #endregion
    }
}
