// Stand-in for the Xceed Extended WPF Toolkit (not served): the item container of CheckComboBox, a check box around the item.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>Shows its item inside a check box; checking it selects the item in the owning <see cref="CheckComboBox"/>.</summary>
    internal class CheckComboBoxItem : ComboBoxItem
    {
        private readonly CheckBox checkBox = new CheckBox { Focusable = false };
        private object item;
        private bool showing;

        public CheckComboBoxItem()
        {
            checkBox.Checked += (sender, e) => Report(true);
            checkBox.Unchecked += (sender, e) => Report(false);
        }

        internal bool IsChecked
        {
            set
            {
                showing = true;
                checkBox.IsChecked = value;
                showing = false;
            }
        }

        /// <summary>Moves the item, with the template the combo box gave it, into the check box.</summary>
        internal void Show(object item, bool isChecked)
        {
            this.item = item;
            var template = ContentTemplate;
            var templateSelector = ContentTemplateSelector;
            var stringFormat = ContentStringFormat;
            ClearValue(ContentTemplateProperty);
            ClearValue(ContentTemplateSelectorProperty);
            ClearValue(ContentStringFormatProperty);
            Content = checkBox;
            checkBox.Content = item;
            checkBox.ContentTemplate = template;
            checkBox.ContentTemplateSelector = templateSelector;
            checkBox.ContentStringFormat = stringFormat;
            IsChecked = isChecked;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // A click beside the check box toggles it too, and keeps the drop-down open.
            Toggle();
            e.Handled = true;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                Toggle();
                e.Handled = true;
                return;
            }

            base.OnKeyDown(e);
        }

        private void Toggle()
        {
            checkBox.IsChecked = checkBox.IsChecked != true;
        }

        private void Report(bool isChecked)
        {
            if (!showing && ItemsControl.ItemsControlFromItemContainer(this) is CheckComboBox owner)
            {
                owner.SetItemSelected(item, isChecked);
            }
        }
    }
}
