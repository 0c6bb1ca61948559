// Stand-in for the Xceed Extended WPF Toolkit (not served): CheckComboBox, a combo box whose items are check boxes.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit.Primitives;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// A combo box whose drop-down items are check boxes. The checked items are <see cref="SelectedItems"/>
    /// (the <see cref="SelectedItemsOverride"/> list when one is given); the box shows them joined by <see cref="Delimiter"/>.
    /// </summary>
    public class CheckComboBox : ComboBox
    {
        public static readonly DependencyProperty DelimiterProperty = DependencyProperty.Register(
            nameof(Delimiter), typeof(string), typeof(CheckComboBox),
            new PropertyMetadata(",", (d, e) => ((CheckComboBox)d).UpdateText()));

        public static readonly DependencyProperty SelectedItemsOverrideProperty = DependencyProperty.Register(
            nameof(SelectedItemsOverride), typeof(IList), typeof(CheckComboBox),
            new PropertyMetadata(null, (d, e) => ((CheckComboBox)d).WatchSelection()));

        public static readonly RoutedEvent ItemSelectionChangedEvent = EventManager.RegisterRoutedEvent(
            nameof(ItemSelectionChanged), RoutingStrategy.Bubble, typeof(ItemSelectionChangedEventHandler), typeof(CheckComboBox));

        private readonly ObservableCollection<object> ownSelectedItems = new ObservableCollection<object>();
        private INotifyCollectionChanged watchedSelection;
        private List<object> committedSelection = new List<object>();
        private bool clearingBaseSelection;

        public CheckComboBox()
        {
            // The read-only edit box shows the checked items; typing neither edits nor selects.
            IsEditable = true;
            IsReadOnly = true;
            IsTextSearchEnabled = false;
            WatchSelection();
        }

        /// <summary>Raised for each item that gets checked or unchecked.</summary>
        public event ItemSelectionChangedEventHandler ItemSelectionChanged
        {
            add => AddHandler(ItemSelectionChangedEvent, value);
            remove => RemoveHandler(ItemSelectionChangedEvent, value);
        }

        public string Delimiter
        {
            get => (string)GetValue(DelimiterProperty);
            set => SetValue(DelimiterProperty, value);
        }

        /// <summary>A list of the caller's to hold the checked items instead of <see cref="SelectedItems"/>' own.</summary>
        public IList SelectedItemsOverride
        {
            get => (IList)GetValue(SelectedItemsOverrideProperty);
            set => SetValue(SelectedItemsOverrideProperty, value);
        }

        /// <summary>The checked items; add to or remove from it to check or uncheck items.</summary>
        public IList SelectedItems => SelectedItemsOverride ?? ownSelectedItems;

        internal bool IsItemSelected(object item)
        {
            return SelectedItems.Contains(item);
        }

        internal void SetItemSelected(object item, bool selected)
        {
            var list = SelectedItems;
            if (selected == list.Contains(item))
            {
                return;
            }

            if (selected)
            {
                list.Add(item);
            }
            else
            {
                list.Remove(item);
            }

            if (!(list is INotifyCollectionChanged))
            {
                OnSelectionListChanged();
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new CheckComboBoxItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is CheckComboBoxItem;
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            ((CheckComboBoxItem)element).Show(item, IsItemSelected(item));
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            // Items are checked, never selected: the base selection is cleared again at once.
            e.Handled = true;
            base.OnSelectionChanged(e);
            if (!clearingBaseSelection && SelectedItem != null)
            {
                clearingBaseSelection = true;
                SelectedItem = null;
                clearingBaseSelection = false;
            }

            UpdateText();
        }

        protected override void OnDisplayMemberPathChanged(string oldDisplayMemberPath, string newDisplayMemberPath)
        {
            base.OnDisplayMemberPathChanged(oldDisplayMemberPath, newDisplayMemberPath);
            UpdateText();
        }

        private void WatchSelection()
        {
            if (watchedSelection != null)
            {
                watchedSelection.CollectionChanged -= SelectionList_CollectionChanged;
            }

            watchedSelection = SelectedItems as INotifyCollectionChanged;
            if (watchedSelection != null)
            {
                watchedSelection.CollectionChanged += SelectionList_CollectionChanged;
            }

            OnSelectionListChanged();
        }

        private void SelectionList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnSelectionListChanged();
        }

        /// <summary>Checks the boxes of the selected items, shows them, and reports each change.</summary>
        private void OnSelectionListChanged()
        {
            var current = SelectedItems.Cast<object>().ToList();
            var removed = committedSelection.Where(item => !current.Contains(item)).ToList();
            var added = current.Where(item => !committedSelection.Contains(item)).ToList();
            committedSelection = current;

            foreach (var item in Items)
            {
                if (ItemContainerGenerator.ContainerFromItem(item) is CheckComboBoxItem container)
                {
                    container.IsChecked = current.Contains(item);
                }
            }

            UpdateText();
            foreach (var item in removed)
            {
                RaiseEvent(new ItemSelectionChangedEventArgs(ItemSelectionChangedEvent, this, item, false));
            }

            foreach (var item in added)
            {
                RaiseEvent(new ItemSelectionChangedEventArgs(ItemSelectionChangedEvent, this, item, true));
            }
        }

        private void UpdateText()
        {
            var texts = SelectedItems.Cast<object>().Select(GetDisplayText);
            SetCurrentValue(TextProperty, string.Join(Delimiter ?? string.Empty, texts));
        }

        /// <summary>The item's <see cref="ItemsControl.DisplayMemberPath"/> value (a dotted property path), or the item itself, as text.</summary>
        private string GetDisplayText(object item)
        {
            var value = item;
            if (!string.IsNullOrEmpty(DisplayMemberPath))
            {
                foreach (var name in DisplayMemberPath.Split('.'))
                {
                    value = value?.GetType().GetProperty(name)?.GetValue(value, null);
                }
            }

            return value?.ToString() ?? string.Empty;
        }
    }
}
