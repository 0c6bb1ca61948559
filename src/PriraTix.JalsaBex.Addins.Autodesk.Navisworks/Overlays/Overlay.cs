/*
 * Base class for screen overlays that holds a 3D anchor, its projected 2D point, colors and size
 * values, and leaves drawing to DrawOnView. Each overlay owns its Point2D and Point3D, so every
 * update or clear disposes the previous object and Dispose releases both. Ownership of the fill
 * color is recorded on each SetFillColor call, while the outline color is always disposed with the
 * overlay.
 */
using System;
using Autodesk.Navisworks.Api;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Utils;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Overlays
{
    public abstract class Overlay : IDisposable
    {
        #region PROPERTIES

        public Point2D Position2D { get; private set; }

        public Point3D Position3D { get; private set; }

        public double Depth { get; set; } = 0;

        protected bool ShouldDisposeFillColor { get; set; }

        public Color FillColor { get; private set; }

        public Color OutlineColor { get; set; }

        public double FillColorAlpha { get; set; }

        public int Radius { get; set; }

        public int OverallRadius { get; set; }

        public int OutlineThickness { get; set; }


        #endregion

        #region PUBLIC METHODS

        public abstract void DrawOnView(Graphics graphics);

        public void Clear3DPosition()
        {
            this.Position3D?.Dispose();
            this.Position3D = null;
        }

        public void Update3DPosition(Point3D point)
        {
            // The passed point becomes owned by this overlay and is disposed on the next update,
            // clear or Dispose, so callers must not dispose it themselves.
            this.Clear3DPosition();

            this.Position3D = point;
        }

        public void Update3DPosition(double x, double y, double z)
        {
            this.Clear3DPosition();

            this.Position3D = new Point3D(x, y, z);
        }

        public void Clear2DPosition()
        {
            this.Position2D?.Dispose();
            this.Position2D = null;
        }

        public void Update2DPosition(Point2D point)
        {
            // Same ownership rule as Update3DPosition: this overlay disposes the given point
            // later.
            this.Clear2DPosition();

            this.Position2D = point;
        }

        public void Update2DPosition(double x, double y)
        {
            this.Clear2DPosition();

            this.Position2D = new Point2D(x, y);
        }

        public void SetFillColor(Color fillColor, bool shouldDispose = false)
        {
            // Only a color previously marked as owned is disposed. Example: SetFillColor(a, true)
            // then SetFillColor(b) disposes a, and b will not be disposed later because the flag
            // is now false.
            if (this.ShouldDisposeFillColor)
            {
                this.FillColor?.Dispose();
            }

            this.FillColor = fillColor;
            this.ShouldDisposeFillColor = shouldDispose;
        }

        public void Dispose()
        {
            this.Dispose(true);

            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.Position2D?.Dispose();
                this.Position2D = null;

                this.Position3D?.Dispose();
                this.Position3D = null;

                if (this.ShouldDisposeFillColor)
                {
                    this.FillColor?.Dispose();
                }

                // FillColor is cleared even when not owned, so the overlay no longer references
                // it.
                this.FillColor = null;

                this.OutlineColor?.Dispose();
                this.OutlineColor = null;
            }
        }

        #endregion
    }
}
