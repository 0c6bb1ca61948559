// Stand-in for Telerik UI for WPF (commercial, not served): GridViewToggleButton, the button that shows or hides a row's details.
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>How a <see cref="GridViewToggleButton"/> draws its state.</summary>
    public enum GridViewToggleButtonPresentationMode
    {
        /// <summary>A right arrow when collapsed, a down arrow when expanded.</summary>
        Arrow,

        /// <summary>A plus when collapsed, a minus when expanded.</summary>
        PlusMinus
    }

    /// <summary>A toggle button that, inside a <see cref="GridViewRow"/>, shows the row's details while checked.</summary>
    public class GridViewToggleButton : ToggleButton
    {
        public static readonly DependencyProperty PresentationModeProperty = DependencyProperty.Register(
            nameof(PresentationMode), typeof(GridViewToggleButtonPresentationMode), typeof(GridViewToggleButton),
            new PropertyMetadata(GridViewToggleButtonPresentationMode.Arrow, (d, e) => ((GridViewToggleButton)d).UpdateGlyph()));

        public GridViewToggleButton()
        {
            UpdateGlyph();
        }

        public GridViewToggleButtonPresentationMode PresentationMode
        {
            get => (GridViewToggleButtonPresentationMode)GetValue(PresentationModeProperty);
            set => SetValue(PresentationModeProperty, value);
        }

        protected override void OnChecked(RoutedEventArgs e)
        {
            base.OnChecked(e);
            ApplyToRow();
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            base.OnUnchecked(e);
            ApplyToRow();
        }

        private void ApplyToRow()
        {
            UpdateGlyph();
            var row = this.ParentOfType<GridViewRow>();
            if (row != null)
            {
                row.DetailsVisibility = IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private void UpdateGlyph()
        {
            var expanded = IsChecked == true;
            Content = PresentationMode == GridViewToggleButtonPresentationMode.PlusMinus
                ? (expanded ? "\u2212" : "+")
                : (expanded ? "\u25BE" : "\u25B8");
        }
    }
}
