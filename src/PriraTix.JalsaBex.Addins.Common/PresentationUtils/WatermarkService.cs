using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;

namespace PriraTix.JalsaBex.Addins.Common.PresentationUtils
{
    /// <summary>
    /// A static class that provides support for watermarking <see cref="TextBoxBase"/> controls.
    /// </summary>
    public static class WatermarkService
    {
        /// <summary>
        /// Identifies the Watermark attached property. This field is read-only.
        /// </summary>
        public static readonly DependencyProperty WatermarkProperty =
            DependencyProperty.RegisterAttached("Watermark", typeof(object), typeof(WatermarkService),
                new FrameworkPropertyMetadata(null, OnWatermarkChanged));

        /// <summary>
        /// Gets the value of the watermark attached property for the specified object.
        /// </summary>
        public static object GetWatermark(DependencyObject d)
        {
            return d.GetValue(WatermarkProperty);
        }

        /// <summary>
        /// Sets the value of the watermark attached property for the specified object.
        /// </summary>
        public static void SetWatermark(DependencyObject d, object value)
        {
            d.SetValue(WatermarkProperty, value);
        }

        /// <summary>
        /// Controls that are not TextBoxBase are ignored; the watermark first appears from Loaded
        /// or a focus loss.
        /// </summary>
        private static void OnWatermarkChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The DependencyObject is not a TextBox.
            if (!(d is TextBoxBase control))
            {
                return;
            }

            control.Loaded += Control_Loaded;
            control.GotKeyboardFocus += Control_GotKeyboardFocus;
            control.LostKeyboardFocus += Control_LostKeyboardFocus;
            control.TextChanged += Control_TextChanged;
        }

        /// <summary>
        /// Only removes; an emptied control shows the watermark again on focus loss, not while
        /// typing.
        /// </summary>
        private static void Control_TextChanged(object sender, TextChangedEventArgs e)
        {
            var control = (Control)sender;

            if (!ShouldShowWatermark(control))
            {
                RemoveWatermark(control);
            }
        }

        /// <summary>
        /// Removes the watermark on entering an empty control; a non-empty one already lost it
        /// through TextChanged.
        /// </summary>
        private static void Control_GotKeyboardFocus(object sender, RoutedEventArgs e)
        {
            var control = (Control)sender;

            if (ShouldShowWatermark(control) && control.IsFocused)
            {
                RemoveWatermark(control);
            }
        }

        private static void Control_Loaded(object sender, RoutedEventArgs e)
        {
            var control = (Control)sender;

            // A control that loads without focus is treated as having lost focus, so an empty one
            // shows its watermark at start.
            if (!control.IsFocused)
            {
                Control_LostKeyboardFocus(sender, e);
            }
        }

        private static void Control_LostKeyboardFocus(object sender, RoutedEventArgs e)
        {
            var control = (Control)sender;

            if (ShouldShowWatermark(control))
            {
                ShowWatermark(control);
            }
        }

        private static void RemoveWatermark(UIElement control)
        {
            var layer = AdornerLayer.GetAdornerLayer(control);

            // The layer may be null when the control is not visible.
            var adorners = layer?.GetAdorners(control);

            if (adorners == null)
            {
                return;
            }

            // Only WatermarkAdorner instances are removed; other adorners on the control stay.
            foreach (var adorner in adorners.OfType<WatermarkAdorner>())
            {
                adorner.Visibility = Visibility.Hidden;
                layer.Remove(adorner);
            }
        }

        private static void ShowWatermark(Control control)
        {
            var layer = AdornerLayer.GetAdornerLayer(control);

            // The layer may be null when the control is not visible.
            layer?.Add(new WatermarkAdorner(control, GetWatermark(control)));
        }

        /// <summary>
        /// Determines whether the watermark should be shown on the specified control.
        /// </summary>
        private static bool ShouldShowWatermark(Control c)
        {
            switch (c)
            {
                case TextBox textBox:
                    return string.IsNullOrEmpty(textBox.Text);
                case RichTextBox richTextBox:
                    // An empty FlowDocument still yields a paragraph break as text, so RichTextBox
                    // is tested for whitespace, while a TextBox holding only spaces gets no
                    // watermark.
                    var textRange = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
                    return string.IsNullOrWhiteSpace(textRange.Text);
                // Other TextBoxBase types never show a watermark.
                default:
                    return false;
            }
        }
    }
}
