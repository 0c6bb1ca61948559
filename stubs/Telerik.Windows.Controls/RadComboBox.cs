// Stand-in for Telerik UI for WPF (commercial, not served): RadComboBox as the add-ins use it, a ComboBox with a multi-selection SelectedItems list.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// A combo box whose <see cref="SelectedItems"/> list holds the selection. With <see cref="AllowMultipleSelection"/>
    /// a click on an item adds it to or removes it from that list, and every change raises one SelectionChanged;
    /// without it the list holds the selected item alone.
    /// </summary>
    public class RadComboBox : ComboBox
    {
        public static readonly DependencyProperty AllowMultipleSelectionProperty = DependencyProperty.Register(
            nameof(AllowMultipleSelection), typeof(bool), typeof(RadComboBox),
            new PropertyMetadata(false, OnAllowMultipleSelectionChanged));

        private readonly SelectionList selectedItems;
        private List<object> committedSelection = new List<object>();
        private bool syncingBaseSelection;

        public RadComboBox()
        {
            selectedItems = new SelectionList(this);
            selectedItems.CollectionChanged += (sender, e) => CommitSelection();
        }

        public bool AllowMultipleSelection
        {
            get => (bool)GetValue(AllowMultipleSelectionProperty);
            set => SetValue(AllowMultipleSelectionProperty, value);
        }

        /// <summary>The selected items; add to or remove from it to change the selection.</summary>
        public IList SelectedItems => selectedItems;

        public void UnselectAll()
        {
            selectedItems.Clear();
        }

        internal void ToggleItem(object item)
        {
            if (!selectedItems.Remove(item))
            {
                selectedItems.Add(item);
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RadComboBoxItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is RadComboBoxItem;
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            // In multiple selection SelectedItems raises the event; the base selection only shows its first item.
            if (syncingBaseSelection || AllowMultipleSelection)
            {
                e.Handled = true;
            }

            base.OnSelectionChanged(e);
            if (syncingBaseSelection || SelectionIsOnly(SelectedItem))
            {
                return;
            }

            // The user moved the base selection (keyboard, click in single selection): it becomes the whole selection.
            ReplaceSelection(SelectedItem, AllowMultipleSelection);
        }

        private bool SelectionIsOnly(object item)
        {
            return item == null ? selectedItems.Count == 0 : selectedItems.Count == 1 && Equals(selectedItems[0], item);
        }

        private void ReplaceSelection(object item, bool notify)
        {
            selectedItems.SuspendNotifications();
            selectedItems.Clear();
            if (item != null)
            {
                selectedItems.Add(item);
            }

            if (!notify)
            {
                committedSelection = selectedItems.ToList();
            }

            selectedItems.ResumeNotifications();
        }

        private void CommitSelection()
        {
            var current = selectedItems.ToList();
            var removed = committedSelection.Where(item => !current.Contains(item)).ToList();
            var added = current.Where(item => !committedSelection.Contains(item)).ToList();
            if (removed.Count == 0 && added.Count == 0)
            {
                return;
            }

            committedSelection = current;
            if (AllowMultipleSelection)
            {
                RaiseEvent(new SelectionChangedEventArgs(SelectionChangedEvent, removed, added));
                SyncBaseSelection(current.FirstOrDefault());
                return;
            }

            // Single selection: the base selection follows and raises the event.
            SelectedItem = current.FirstOrDefault();
        }

        private void SyncBaseSelection(object item)
        {
            syncingBaseSelection = true;
            try
            {
                SelectedItem = item;
            }
            finally
            {
                syncingBaseSelection = false;
            }
        }

        private static void OnAllowMultipleSelectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var comboBox = (RadComboBox)d;
            if (!(bool)e.NewValue && comboBox.selectedItems.Count > 1)
            {
                comboBox.ReplaceSelection(comboBox.selectedItems[0], true);
            }
        }

        /// <summary>The selection list; in single selection an added item replaces the one there.</summary>
        private sealed class SelectionList : RadObservableCollection<object>
        {
            private readonly RadComboBox owner;

            public SelectionList(RadComboBox owner)
            {
                this.owner = owner;
            }

            protected override void InsertItem(int index, object item)
            {
                if (owner.AllowMultipleSelection || Count == 0)
                {
                    base.InsertItem(index, item);
                    return;
                }

                SuspendNotifications();
                ClearItems();
                base.InsertItem(0, item);
                ResumeNotifications();
            }
        }
    }
}
