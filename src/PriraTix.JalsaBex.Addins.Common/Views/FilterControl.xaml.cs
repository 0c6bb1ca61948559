/*
 * Code-behind that keeps MainWrapPanel in step with a FilterOptionsViewModel's attribute filters.
 * On load it hooks the view model's added and cleared events. Each added text or predefined
 * attribute view model gets a filter control bound to it, and a clear removes those controls. A
 * template combo box works as a one-shot picker that sets the view model's selected template.
 */
namespace PriraTix.JalsaBex.Addins.Common.Views;

using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Addins.Common.ViewModels.ProjectAttributes;
using PriraTix.JalsaBex.Addins.Common.Views.Controls.ProjectAttributes;
using System.Linq;
using PriraTix.JalsaBex.Addins.Common.Models;
using Telerik.Windows.Controls;
using Xceed.Wpf.Toolkit;
using SelectionChangedEventArgs = System.Windows.Controls.SelectionChangedEventArgs;

public partial class FilterControl : UserControl
{
    public FilterControl()
    {
        InitializeComponent();
    }

    private void RadDateTimePicker_OnParseDateTimeValue(object sender, ParseDateTimeEventArgs e)
    {
        // When typed text fails to parse, the last valid date is kept instead of the failed
        // result.
        if (e.IsParsingSuccessful == false)
        {
            e.Result = e.PreviousValue;
        }
    }

    private void Option_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        ComboBox? myComboBox = (ComboBox)sender;

        if (myComboBox?.SelectedItem == null)
        {
            return;
        }

        FilterOptionsViewModel? vm = DataContext as FilterOptionsViewModel;
        if (vm != null)
        {
            // Clear followed by Add leaves this template as the only selected one.
            UserTemplateModel template = (UserTemplateModel)myComboBox.SelectedItem;
            vm.SelectedUserTemplate.Clear();
            vm.SelectedUserTemplate.Add(template);
        }
        // Resetting the selection lets the same template be picked again, because re-selecting an
        // item that is already selected would raise no change. The reset also re-enters this
        // handler, and the null check ends that call early.
        myComboBox.SelectedItem = null;
    }

    private void FilterControlAdd(object sender, NotifyCollectionChangedEventArgs e)
    {
        var newItems = e.NewItems;

        if (newItems == null)
        {
            return;
        }
        
        // Each new item of a matching type gets one control bound to it; any other attribute type
        // gets none.
        foreach (ProjectAttributeBaseViewModel item in newItems)
        {
            if(item is TextAttributeFilterViewModel vm)
            {
                TextAttributeFilter filter = new()
                {
                    DataContext = vm
                };

                MainWrapPanel.Children.Add(filter);
                continue;
            }

            if(item is PredefinedAttributeFilterViewModel vm2)
            {
                PredefinedAttributeFilter filter = new()
                {
                    DataContext = vm2
                };
                MainWrapPanel.Children.Add(filter);
            }
        }
    }

    private void FilterControlRemoveAll(object sender, NotifyCollectionChangedEventArgs e)
    {
        // ToList copies the children first, so removing them does not change the collection being
        // iterated; other children of the panel stay.
        foreach (var child in MainWrapPanel.Children.Cast<UIElement>().ToList().Where(c => c is TextAttributeFilter or PredefinedAttributeFilter))
        {
            MainWrapPanel.Children.Remove(child);
        }
    }

    private void FilterControl_OnLoaded(object sender, System.Windows.RoutedEventArgs e)
    {
        FilterOptionsViewModel? vm = DataContext as FilterOptionsViewModel;

        if (vm != null)
        {
            // Unsubscribing before subscribing keeps one handler per event even if Loaded fires
            // more than once.
            vm.ProjectAttributeAdded -= FilterControlAdd;
            vm.ProjectAttributeAdded += FilterControlAdd;

            vm.ProjectAttributeCleared -= FilterControlRemoveAll;
            vm.ProjectAttributeCleared += FilterControlRemoveAll;
        }
    }
}
