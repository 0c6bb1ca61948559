/*
 * Overlays a semi-transparent gray ContentPresenter holding the watermark on the adorned element,
 * as the adorner's single visual child. The presenter is offset by the control's padding and
 * border and sized to the element's rendered size.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace PriraTix.JalsaBex.Addins.Common.PresentationUtils;

/// <summary>
/// Draws the watermark that <see cref="WatermarkService"/> gives a control over the control's empty area, without taking the mouse.
/// </summary>
internal class WatermarkAdorner : Adorner
{
    private readonly ContentPresenter contentPresenter;

    public WatermarkAdorner(UIElement adornedElement, object watermark)
        : base(adornedElement)
    {
        IsHitTestVisible = false;
        // For a Control, the left margin is padding plus border plus 2; for example, padding 2 and
        // border 1 give 5. Other elements get no margin.
        contentPresenter = new ContentPresenter
        {
            Content = watermark,
            Opacity = 0.6,
            Margin = adornedElement is Control control ? new Thickness(control.Padding.Left + control.BorderThickness.Left + 2, control.Padding.Top + control.BorderThickness.Top, 0, 0) : new Thickness(),
            VerticalAlignment = VerticalAlignment.Center
        };
        TextElement.SetForeground(contentPresenter, SystemColors.GrayTextBrush);
        // Registering the presenter as a visual child, together with VisualChildrenCount and
        // GetVisualChild, lets WPF render it.
        AddVisualChild(contentPresenter);
    }

    protected override int VisualChildrenCount => 1;

    protected override Visual GetVisualChild(int index) => contentPresenter;

    protected override Size MeasureOverride(Size constraint)
    {
        contentPresenter.Measure(AdornedElement.RenderSize);
        return AdornedElement.RenderSize;
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        contentPresenter.Arrange(new Rect(finalSize));
        return finalSize;
    }
}
