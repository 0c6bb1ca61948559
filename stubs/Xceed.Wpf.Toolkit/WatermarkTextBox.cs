// Stand-in for the Xceed Extended WPF Toolkit (not served): WatermarkTextBox, a TextBox that shows a watermark while it is empty.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>A text box that shows <see cref="Watermark"/>, greyed, while it is empty and does not have the keyboard focus.</summary>
    public class WatermarkTextBox : TextBox
    {
        public static readonly DependencyProperty WatermarkProperty = DependencyProperty.Register(
            nameof(Watermark), typeof(object), typeof(WatermarkTextBox),
            new PropertyMetadata(null, (d, e) => ((WatermarkTextBox)d).UpdateWatermark()));

        public static readonly DependencyProperty WatermarkTemplateProperty = DependencyProperty.Register(
            nameof(WatermarkTemplate), typeof(DataTemplate), typeof(WatermarkTextBox), new PropertyMetadata(null));

        private WatermarkAdorner adorner;

        public WatermarkTextBox()
        {
            Loaded += (sender, e) => AttachAdorner();
            Unloaded += (sender, e) => DetachAdorner();
            IsVisibleChanged += (sender, e) => UpdateWatermark();
        }

        /// <summary>What to show while the box is empty: text or any content.</summary>
        public object Watermark
        {
            get => GetValue(WatermarkProperty);
            set => SetValue(WatermarkProperty, value);
        }

        public DataTemplate WatermarkTemplate
        {
            get => (DataTemplate)GetValue(WatermarkTemplateProperty);
            set => SetValue(WatermarkTemplateProperty, value);
        }

        /// <summary>Whether the watermark is to be seen now.</summary>
        private bool IsWatermarkShown => Watermark != null && string.IsNullOrEmpty(Text) && !IsKeyboardFocusWithin && IsVisible;

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            UpdateWatermark();
        }

        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsKeyboardFocusWithinChanged(e);
            UpdateWatermark();
        }

        private void AttachAdorner()
        {
            if (adorner != null)
            {
                return;
            }

            var layer = AdornerLayer.GetAdornerLayer(this);
            if (layer == null)
            {
                return;
            }

            adorner = new WatermarkAdorner(this);
            layer.Add(adorner);
            UpdateWatermark();
        }

        private void DetachAdorner()
        {
            if (adorner == null)
            {
                return;
            }

            AdornerLayer.GetAdornerLayer(this)?.Remove(adorner);
            adorner = null;
        }

        private void UpdateWatermark()
        {
            if (adorner != null)
            {
                adorner.Visibility = IsWatermarkShown ? Visibility.Visible : Visibility.Collapsed;
            }
        }
    }
}
