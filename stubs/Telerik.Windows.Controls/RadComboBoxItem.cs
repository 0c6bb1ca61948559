// Stand-in for Telerik UI for WPF (commercial, not served): the item container of RadComboBox, which toggles its item in multiple selection.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telerik.Windows.Controls
{
    /// <summary>A combo box item that, when its combo box allows multiple selection, toggles its item instead of closing the drop-down.</summary>
    internal class RadComboBoxItem : ComboBoxItem
    {
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (!TryToggle())
            {
                base.OnMouseLeftButtonUp(e);
                return;
            }

            e.Handled = true;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Space && TryToggle())
            {
                e.Handled = true;
                return;
            }

            base.OnKeyDown(e);
        }

        private bool TryToggle()
        {
            if (!(ItemsControl.ItemsControlFromItemContainer(this) is RadComboBox owner) || !owner.AllowMultipleSelection)
            {
                return false;
            }

            var item = owner.ItemContainerGenerator.ItemFromContainer(this);
            if (item == DependencyProperty.UnsetValue)
            {
                return false;
            }

            owner.ToggleItem(item);
            return true;
        }
    }
}
