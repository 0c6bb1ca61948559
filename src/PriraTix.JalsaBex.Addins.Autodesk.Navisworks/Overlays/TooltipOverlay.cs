/*
 * Draws a tooltip for the pinpoint under the mouse: a translucent black box holding the pinpoint's
 * label in white, with a small triangle between the box and the pinpoint. DrawOverPinpointOnView
 * copies the label, radius and screen position from the pinpoint. DrawOnView then sizes the box
 * from the measured text and centers it horizontally on the pinpoint, offset vertically by the
 * radius. Every temporary point is disposed after drawing.
 */
using SizeF = System.Drawing.SizeF;
using Autodesk.Navisworks.Api;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Utils;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Overlays
{
    internal class TooltipOverlay : Overlay
    {
        private const int TOOLTIP_LABEL_POINT_SIZE = 12;

        protected const int TOOLTIP_WEIGHT = 1;

        protected const double TOOLTIP_ALPHA = 0.7;

        /// <summary>
        /// Created once per instance and reused for every draw.
        /// </summary>
        private readonly TextFontInfo toolTipFont;

        private string label;

        public TooltipOverlay()
        {
            this.toolTipFont = TextFontHelper.CreateTextFont(TOOLTIP_LABEL_POINT_SIZE, TOOLTIP_WEIGHT);
        }

        public void DrawOverPinpointOnView(Graphics graphics, PinpointOverlay pinpoint)
        {
            // A tooltip appears only for a pinpoint currently flagged as under the mouse;
            // otherwise nothing is drawn.
            if (pinpoint == null || !pinpoint.IsUnderMouse)
            {
                return;
            }

            this.label = pinpoint.ToolTipText;
            this.Radius = pinpoint.Radius;
            if (pinpoint.Position2D != null)
            {
                // A new Point2D is built from the pinpoint's data, so the tooltip owns its own
                // copy and Update2DPosition can dispose it later without touching the pinpoint's
                // point.
                this.Update2DPosition(new Point2D(pinpoint.Position2D.ToData()));
            }

            this.DrawOnView(graphics);
        }

        public override void DrawOnView(Graphics graphics)
        {
            // Declared outside the try so the finally can dispose every point that was made, even
            // after an early return or an exception.
            Point2D arrow1Point = null;
            Point2D arrow2Point = null;
            Point2D textPoint = null;
            Point2D point = null;
            Point2D point2 = null;
            Point2D point3 = null;
            try
            {
                if (this.Position2D == null)
                {
                    return;
                }

                SizeF textSize = TextFontHelper.GetTextSize(this.label, TOOLTIP_LABEL_POINT_SIZE);
                int textWidth = (int)textSize.Width;
                int textHeight = (int)textSize.Height;
                int textWidthHalf = textWidth / 2;
                int textHeightHalf = textHeight / 2;
                // Example: position (100, 200), radius 4 and text 60 by 14 give halves 30 and 7, a
                // box x range of 70 to 130, and a y range of 200+4+7-2 = 209 to 200+4+14+7+2 =
                // 227.
                double inferiorLeftX = this.Position2D.X - textWidthHalf;
                double inferiorLeftY = this.Position2D.Y + this.Radius + textHeightHalf - 2;
                double inferiorRightX = this.Position2D.X + textWidth - textWidthHalf;
                double inferiorRightY = this.Position2D.Y + this.Radius + textHeight + textHeightHalf + 2;
                double superiorRightX = inferiorRightX;
                double superiorRightY = inferiorLeftY;
                double superiorLeftX = inferiorLeftX;
                double superiorLeftY = inferiorRightY;
                double originalArrowY = inferiorLeftY;
                double textX = inferiorLeftX;
                double fillWidth = superiorRightX - textX;
                int arrowWidth = 8;
                // With that box, fillWidth is 60, and the 8-wide triangle has its base from (96,
                // 209) to (104, 209) and its tip at (100, 201).
                double arrow1X = textX + fillWidth / 2 - arrowWidth / 2d;
                double arrow1Y = originalArrowY;
                double arrow3X = textX + fillWidth / 2 + arrowWidth / 2d;
                double arrow3Y = originalArrowY;
                double arrow2X = textX + fillWidth / 2;
                double arrow2Y = originalArrowY - arrowWidth;
                // arrow2Y - arrow3Y is always -arrowWidth, so this value is 0 and the offsets
                // subtracted below leave the points unchanged.
                double marginTooltipText = arrow2Y - arrow3Y + arrowWidth;
                arrow1Point = new Point2D(superiorRightX, superiorRightY - marginTooltipText);
                arrow2Point = new Point2D(superiorLeftX, superiorLeftY - marginTooltipText);
                textPoint = new Point2D(textX, originalArrowY - marginTooltipText);
                point = new Point2D(arrow1X, arrow1Y - marginTooltipText);
                point2 = new Point2D(arrow3X, arrow3Y - marginTooltipText);
                point3 = new Point2D(arrow2X, arrow2Y - marginTooltipText);
                graphics.Color(Color.Black, TOOLTIP_ALPHA);
                graphics.Triangle(point, point2, point3, shouldFill: true);
                // The triangle is drawn first and the box second; in the example the box corners
                // are (70, 227) and (130, 209).
                graphics.Rectangle(arrow2Point, arrow1Point, shouldFill: true);
                int textMargin = +4;
                // TOOLTIP_WEIGHT (1) is passed as the alpha, so the label is drawn fully opaque at
                // textPoint, with textMargin 4 passed for both offsets.
                graphics.Color(Color.White, TOOLTIP_WEIGHT);
                graphics.Text2D(this.toolTipFont, this.label, textPoint, textMargin, textMargin);
            }
            finally
            {
                arrow1Point?.Dispose();
                arrow2Point?.Dispose();
                textPoint?.Dispose();
                point?.Dispose();
                point2?.Dispose();
                point3?.Dispose();
            }
        }
    }
}
