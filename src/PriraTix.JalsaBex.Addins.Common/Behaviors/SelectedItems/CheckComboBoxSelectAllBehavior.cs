/*
 * Links a CheckBox in a RadComboBox item to the combo box's SelectedItems, in both directions.
 * Setting the ComboBox attached property on a CheckBox builds one behavior instance for it, and
 * that instance treats the checkbox's DataContext as the item model. For an ordinary item,
 * checking adds the model to the selection and unchecking removes it, while selection changes set
 * the checkbox back. For the select-all item, checking selects every other item and unchecking
 * clears the selection. Its checked state follows whether all other items are selected.
 * suppressCheckedEvents stops the code's own IsChecked writes from changing the selection again.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using PriraTix.JalsaBex.Addins.Common.Interfaces;

namespace PriraTix.JalsaBex.Addins.Common.Behaviors.SelectedItems
{
    public class CheckComboBoxSelectAllBehavior
    {
        /// <summary>
        /// The change callback builds a new behavior object each time a value is set on a CheckBox.
        /// No field holds the instance; it is reached only through the event handlers it registers.
        /// </summary>
        public static readonly DependencyProperty ComboBoxProperty = DependencyProperty.RegisterAttached("ComboBox", typeof(RadComboBox), typeof(CheckComboBoxSelectAllBehavior), new PropertyMetadata(OnComboBoxChanged));

        private readonly CheckBox checkBox;
        private readonly RadComboBox comboBox;

        private readonly ICheckComboBoxItemModel checkBoxModel;
        /// <summary>
        /// True while this class sets IsChecked itself, so the Checked and Unchecked handlers
        /// return at once and do not rewrite the selection.
        /// </summary>
        private bool suppressCheckedEvents;

        private static void OnComboBoxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Targets that are not a CheckBox are ignored.
            if (d is CheckBox checkBox)
            {
                new CheckComboBoxSelectAllBehavior(checkBox, e.NewValue as RadComboBox);
            }
        }

        public static ComboBox GetComboBox(DependencyObject target)
        {
            return (ComboBox)target.GetValue(ComboBoxProperty);
        }

        public static void SetComboBox(DependencyObject target, object value)
        {
            target.SetValue(ComboBoxProperty, value);
        }

        private CheckComboBoxSelectAllBehavior(CheckBox checkBox, RadComboBox comboBox)
        {
            this.checkBox = checkBox;
            // The DataContext must implement ICheckComboBoxItemModel, or the cast throws
            // InvalidCastException.
            checkBoxModel = (ICheckComboBoxItemModel)checkBox.DataContext;

            this.comboBox = comboBox;
            SubscribeEvents();

            // Checked is not yet subscribed at this point (that happens on Loaded), so this
            // initial sync does not add the model to the selection a second time.
            if (comboBox.SelectedItems.Contains(checkBoxModel))
            {
                checkBox.IsChecked = true;
            }
        }

        private void SubscribeEvents()
        {
            WeakEventManager<CheckBox, RoutedEventArgs>.AddHandler(checkBox, nameof(checkBox.Loaded),
                CheckBox_Loaded);

            WeakEventManager<CheckBox, RoutedEventArgs>.AddHandler(checkBox, nameof(checkBox.Unloaded),
                CheckBox_Unloaded);

            WeakEventManager<RadComboBox, RoutedEventArgs>.AddHandler(comboBox, nameof(comboBox.Loaded),
                ComboBox_Loaded);

            WeakEventManager<RadComboBox, RoutedEventArgs>.AddHandler(comboBox, nameof(comboBox.Unloaded),
                ComboBox_Unloaded);

            // This subscription is strong, unlike the WeakEventManager ones above. ComboBox_Loaded
            // and ComboBox_Unloaded add and remove it as the combo box enters and leaves the tree.
            comboBox.SelectionChanged += ComboBox_SelectionChanged;
        }

        private void ComboBox_Loaded(object sender, RoutedEventArgs e)
        {
            // Removing before adding means the first Loaded, which follows the subscription in
            // SubscribeEvents, still leaves a single handler, so each selection change is handled
            // only once.
            comboBox.SelectionChanged -= ComboBox_SelectionChanged;
            comboBox.SelectionChanged += ComboBox_SelectionChanged;
        }

        private void ComboBox_Unloaded(object sender, RoutedEventArgs e)
        {
            comboBox.SelectionChanged -= ComboBox_SelectionChanged;
        }

        /// <summary>
        /// Select all the items of the list with the help of the checkbox
        /// </summary>
        private void CheckBox_Loaded(object sender, RoutedEventArgs e)
        {
            checkBox.Checked += CheckBox_Checked;
            checkBox.Unchecked += CheckBox_Unchecked;

            // The select-all box recomputes its state on every load. Suppression keeps the
            // resulting Checked event from selecting all items.
            if (checkBoxModel.IsSelectAllItem)
            {
                suppressCheckedEvents = true;
                checkBox.IsChecked = AreAllItemsSelected();
                suppressCheckedEvents = false;
            }
        }

        private void CheckBox_Unloaded(object sender, RoutedEventArgs e)
        {
            checkBox.Checked -= CheckBox_Checked;
            checkBox.Unchecked -= CheckBox_Unchecked;
        }

        /// <summary>
        /// Do checkbox behavior
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (suppressCheckedEvents)
                return;

            if (checkBoxModel.IsSelectAllItem)
            {
                // Adds each unselected item except the select-all entry, so SelectedItems ends
                // with Items.Count - 1 entries, which is the condition AreAllItemsSelected tests.
                if (AreAllItemsSelected() == false)
                {
                    // select all combobox items
                    foreach (var item in comboBox.Items)
                    {
                        // first time we have to check combobox items, if one has been unchecked at the checkbox level
                        // so we have to check selected items and all select all to them too
                        if (!comboBox.SelectedItems.Contains(item) && !IsSelectAllItem(item))
                            comboBox.SelectedItems.Add(item);
                    }
                }
            }
            else
            {
                // if combobox item has benn selected and checkbox was checked before, don't proccess it again
                if (comboBox.SelectedItems.Contains(checkBoxModel) == false)
                    comboBox.SelectedItems.Add(checkBoxModel);
            }
        }

        /// <summary>
        /// Undo checkbox behavior
        /// </summary>
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (suppressCheckedEvents)
                return;

            try
            {
                // Unchecking the select-all box clears the whole selection, not just the items it
                // added.
                if (checkBoxModel.IsSelectAllItem)
                {
                    // unselect all combobox items
                    comboBox.UnselectAll();
                }
                else
                {
                    // if combobox item has benn selected and checkbox was checked before, don't proccess it again
                    if (comboBox.SelectedItems.Contains(checkBoxModel))
                        comboBox.SelectedItems.Remove(checkBoxModel);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 1. reflect combobox items to the checkbox items (in both directions)
        /// 2. finnaly define to the checkbox state
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Every item's behavior receives the same SelectionChanged event, so each instance
                // looks only at its own model.
                bool added = e.AddedItems.Contains(checkBoxModel);
                if (checkBoxModel.IsSelectAllItem)
                {
                    // When the user picks the select-all row, it is removed from the selection and
                    // the box is toggled instead. Example: 5 items including select-all, with 2
                    // selected, gives false from AreAllItemsSelected, so IsChecked becomes true.
                    // The Checked handler then adds the other 2, giving 4, which is 5 - 1.
                    if (added)
                    {
                        // suppress selection of Select All item 
                        comboBox.SelectedItems.Remove(checkBoxModel);

                        // for better user experience, just toggle all at ones
                        checkBox.IsChecked = !AreAllItemsSelected();
                    }
                    else
                    {
                        // Any other change makes the select-all box mirror the full selection,
                        // quietly, so it does not select or clear anything.
                        suppressCheckedEvents = true;
                        checkBox.IsChecked = AreAllItemsSelected();
                        suppressCheckedEvents = false;
                    }
                }
                else
                {
                    var removed = e.RemovedItems.Contains(checkBoxModel);
                    // An ordinary item mirrors only its own add or remove. The Checked or
                    // Unchecked handler this raises finds the model already present or absent and
                    // makes no further change.
                    if (added)
                    {
                        checkBox.IsChecked = true;
                    }
                    else if (removed)
                    {
                        checkBox.IsChecked = false;
                    }
                }
            }
            catch (Exception) { }

            finally
            {
                // Resets the flag even when an exception stops the update part way, so later
                // clicks are not ignored.
                suppressCheckedEvents = false;
            }
        }

        private bool AreAllItemsSelected()
        {
            // Counts the select-all entry as the one item in Items that is never selected.
            // Example: 5 items with 4 selected gives true. This holds only with exactly one such
            // entry, and only while it stays out of SelectedItems.
            return comboBox.Items.Count - 1 == comboBox.SelectedItems.Count;
        }

        private static bool IsSelectAllItem(object item)
        {
            // Returns false for items that do not implement ICheckComboBoxItemModel.
            return item is ICheckComboBoxItemModel itemModel && itemModel.IsSelectAllItem;
        }
    }
}
