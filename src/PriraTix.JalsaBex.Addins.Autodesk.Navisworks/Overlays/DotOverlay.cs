/*
 * Draws a pinpoint as a filled circle at its projected screen position, by default black at 0.9
 * alpha with radius 4.
 */
using System;
using Autodesk.Navisworks.Api;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Overlays
{
    public class DotOverlay : Overlay
    {
#region CONSTANTS

        private const double DEFAULT_FILL_COLOR_ALPHA = 0.9;

        private const int DEFAULT_RADIUS = 4;

#endregion

        public DotOverlay()
        {
            // shouldDispose true makes the base class dispose this color when it is replaced or
            // when the overlay is disposed.
            this.SetFillColor(Color.Black, shouldDispose: true);
            this.FillColorAlpha = DEFAULT_FILL_COLOR_ALPHA;
            this.Radius = DEFAULT_RADIUS;
        }

        public override void DrawOnView(Graphics graphics)
        {
            try
            {
                // Without a 2D position nothing is drawn, and any drawing exception is swallowed
                // so a failed dot does not escape the render call.
                if (this.Position2D == null)
                {
                    return;
                }

                graphics.Color(this.FillColor, this.FillColorAlpha);
                graphics.Circle(this.Position2D, this.Radius, shouldFill: true);
            }
            catch (Exception)
            {
                // Ignored
            }
        }
    }
}
