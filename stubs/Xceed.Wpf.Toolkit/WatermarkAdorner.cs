// Stand-in for the Xceed Extended WPF Toolkit (not served): the adorner that draws a WatermarkTextBox's watermark over its empty text area.
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>Shows the watermark of a <see cref="WatermarkTextBox"/> where its text would start, without taking the mouse.</summary>
    internal sealed class WatermarkAdorner : Adorner
    {
        private readonly ContentPresenter presenter;

        public WatermarkAdorner(WatermarkTextBox textBox)
            : base(textBox)
        {
            IsHitTestVisible = false;
            presenter = new ContentPresenter
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                Opacity = 0.7
            };
            presenter.SetBinding(ContentPresenter.ContentProperty, new Binding(nameof(WatermarkTextBox.Watermark)) { Source = textBox });
            presenter.SetBinding(ContentPresenter.ContentTemplateProperty, new Binding(nameof(WatermarkTextBox.WatermarkTemplate)) { Source = textBox });
            presenter.SetBinding(VerticalAlignmentProperty, new Binding(nameof(Control.VerticalContentAlignment)) { Source = textBox });
            TextElement.SetForeground(presenter, SystemColors.GrayTextBrush);

            // Text starts inside the border and padding, plus the caret's margin of two pixels.
            var border = textBox.BorderThickness;
            var padding = textBox.Padding;
            presenter.Margin = new Thickness(border.Left + padding.Left + 2, border.Top + padding.Top, border.Right + padding.Right + 2, border.Bottom + padding.Bottom);
            AddVisualChild(presenter);
        }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index)
        {
            return presenter;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            var size = AdornedElement.RenderSize;
            presenter.Measure(size);
            return size;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            presenter.Arrange(new Rect(finalSize));
            return finalSize;
        }
    }
}
