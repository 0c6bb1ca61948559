/*
 * Draws a blue frame just inside the edges of the Navisworks view, with a filled blue label box at
 * its left end that shows white text. The text reports that issue filtering on sectioning or on
 * pinpoint selection is active, or shows a help message. The toggle and help methods store state
 * and then ask the active view for a delayed overlay redraw. The host later calls RenderOverlays,
 * which draws only when models are loaded, a user is logged in and at least one of help,
 * sectioning filtering or pinpoint filtering is set. IsEnable is not read here; callers decide on
 * it.
 */
using System.Drawing;

using Autodesk.Navisworks.Api;

using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Utils;

using Graphics = Autodesk.Navisworks.Api.Graphics;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Frames;

public class FrameOverlayRenderer : IFrameOverlayRenderer
{
    private const int FRAME_LABEL_WEIGHT = 1;
    private const int LABELED_FRAME_LABEL_POINT_SIZE = 8;
    private const double LABELED_FRAME_POSITION_OFFSET_IN_PIXEL = 1.0;
    private const double LABELED_FRAME_LINE_WIDTH = 3.0;
    private const double HALF_LINE_WIDTH = LABELED_FRAME_LINE_WIDTH / 2;
    /// <summary>
    /// The 3 px stroke is centred on the rectangle edge, so this offset is 1 + 1.5 = 2.5 px. That
    /// places the stroke's outer edge 1 px in from the window border.
    /// </summary>
    private const double LABELED_FRAME_RECTANGLE_OFFSET_FROM_ORIGIN = LABELED_FRAME_POSITION_OFFSET_IN_PIXEL + HALF_LINE_WIDTH;
    private const int LABELED_FRAME_TEXT_XY_OFFSET = 3;

    private readonly global::Autodesk.Navisworks.Api.Color jalsaBexBlue = new global::Autodesk.Navisworks.Api.Color(0, 0.47058823529411764, 1);
    private readonly TextFontInfo labelFont;
    private readonly ICurrentUserProvider currentUserProvider;
    public bool IsEnable { get; set; }
    private string HelpMessage { get; set; }
    private bool HasHelp { get; set; }
    private bool FilteringOnSectioning { get; set; }
    private bool FilteringOnSelectedPinpoints { get; set; }

    /// <summary>
    /// Built again on every read. With both filters on and help set it gives "prefix:
    /// IssuesFilteringOn Sectioning And PinpointsSelection | help". With only help set it gives
    /// "prefix: help". With nothing set it gives just the prefix, which ShouldRender keeps from
    /// being drawn.
    /// </summary>
    private string Label
    {
        get
        {
            string prefix = Resources.LabeledFrameOnViewPrefix + ": ";
            string result = prefix;
            if (FilteringOnSelectedPinpoints || FilteringOnSectioning)
            {
                string sectioningLabelText = FilteringOnSectioning ? Resources.Sectioning : string.Empty;
                string pinpointsSelectionText = FilteringOnSelectedPinpoints ? Resources.PinpointsSelection : string.Empty;
                string and = FilteringOnSectioning && FilteringOnSelectedPinpoints ? " " + Resources.And + " " : string.Empty;
                result += Resources.IssuesFilteringOn + " " + sectioningLabelText + and + pinpointsSelectionText;
                result += HasHelp ? " | " + HelpMessage : string.Empty;
            }
            else if (HasHelp)
            {
                result += HelpMessage;
            }

            return result;
        }
    }

    public
        FrameOverlayRenderer(ICurrentUserProvider currentUserProvider)
    {
        this.currentUserProvider = currentUserProvider;
        labelFont = TextFontHelper.CreateTextFont(LABELED_FRAME_LABEL_POINT_SIZE, FRAME_LABEL_WEIGHT);
    }

    /// <summary>
    /// Does nothing when there is no active view, so state changes made then appear only at the
    /// next redraw.
    /// </summary>
    public void RequestRedraw()
    {
        if (Application.ActiveDocument.ActiveView != null)
        {
            Application.ActiveDocument.ActiveView.RequestDelayedRedraw(ViewRedrawRequests.Overlay);
        }
    }

    public void RenderOverlays(Graphics graphics, View view)
    {
        if (ShouldRender())
        {
            DrawOverlays(graphics);
        }
    }

    public bool ShouldRender()
    {
        return Application.ActiveDocument.HasAvailableModels()
            && currentUserProvider.HasUserLoggedIn()
            && (HasHelp || FilteringOnSectioning || FilteringOnSelectedPinpoints);
    }

    private void DrawOverlays(Graphics graphics)
    {
        DrawFrameOnView(graphics);
        DrawLabelOnView(graphics);
    }

    /// <summary>
    /// Draws an unfilled rectangle from (2.5, 2.5) to (WindowWidth - 2.5, WindowHeight - 2.5) with
    /// a 3 px line.
    /// </summary>
    private void DrawFrameOnView(Graphics graphics)
    {
        using Point2D topLeft = new Point2D(LABELED_FRAME_RECTANGLE_OFFSET_FROM_ORIGIN, LABELED_FRAME_RECTANGLE_OFFSET_FROM_ORIGIN);
        using Point2D bottomRight = new Point2D(graphics.WindowWidth - LABELED_FRAME_RECTANGLE_OFFSET_FROM_ORIGIN, graphics.WindowHeight - LABELED_FRAME_RECTANGLE_OFFSET_FROM_ORIGIN);
        graphics.Color(jalsaBexBlue, 1.0);
        graphics.LineWidth(LABELED_FRAME_LINE_WIDTH);
        graphics.Rectangle(topLeft, bottomRight, false);
    }

    public void DrawLabelOnView(Graphics graphics)
    {
        // Label is read again for drawing below. The measured and drawn strings match only while
        // the filter and help state stays the same between the two reads.
        SizeF labeledFrameLabelRectangleSize = TextFontHelper.GetTextSize(Label, LABELED_FRAME_LABEL_POINT_SIZE);

        using Point2D topLeft = new Point2D(4, graphics.WindowHeight - LABELED_FRAME_RECTANGLE_OFFSET_FROM_ORIGIN - (int)labeledFrameLabelRectangleSize.Height - HALF_LINE_WIDTH);
        using Point2D bottomRight = new Point2D(LABELED_FRAME_RECTANGLE_OFFSET_FROM_ORIGIN + (int)labeledFrameLabelRectangleSize.Width + HALF_LINE_WIDTH, graphics.WindowHeight - LABELED_FRAME_RECTANGLE_OFFSET_FROM_ORIGIN - HALF_LINE_WIDTH);
        graphics.Color(jalsaBexBlue, 1.0);
        graphics.Rectangle(topLeft, bottomRight, true);
        graphics.Color(global::Autodesk.Navisworks.Api.Color.White, 1.0);
        // The text is drawn at the box's topLeft corner, shifted 3 px on each axis.
        graphics.Text2D(labelFont, Label, topLeft, LABELED_FRAME_TEXT_XY_OFFSET, LABELED_FRAME_TEXT_XY_OFFSET);
    }

    public void ShowHelp(string helpMessage)
    {
        HelpMessage = helpMessage;
        HasHelp = true;
        RequestRedraw();
    }

    /// <summary>
    /// Clears the message as well as the flag, so a later ShowHelp must supply the text again.
    /// </summary>
    public void HideHelp()
    {
        HelpMessage = null;
        HasHelp = false;
        RequestRedraw();
    }

    public void ToggleFilteringOnSectioning(bool enable)
    {
        FilteringOnSectioning = enable;
        RequestRedraw();
    }

    public void ToggleFilteringOnSelectedPinpoints(bool enable)
    {
        FilteringOnSelectedPinpoints = enable;
        RequestRedraw();
    }
}
