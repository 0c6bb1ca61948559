/*
 * Code-behind for the issue details form. On each data context change it removes the attribute
 * panels it added earlier and rebuilds them from the view model's project attributes, with one
 * tagged StackPanel per text or predefined attribute. Event handlers keep the due-date picker from
 * rejecting bad input and clear or restore the group requirement when the group checkbox is used.
 * After multi-selector changes they re-validate and fit the control to its container's width.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace PriraTix.JalsaBex.Addins.Common.Views
{
    /// <summary>
    ///     Interaction logic for IssueDetails.xaml
    /// </summary>
    public partial class IssueDetails : UserControlBase<ViewModels.IssueDetailsViewModel>
    {
        /// <summary>
        /// Marks the panels created in code, so removal takes only those and leaves the children
        /// declared in XAML in place.
        /// </summary>
        private const string CUSTOM_ATTRIBUTE_TAG = "CustomAttribute";

        public IssueDetails()
        {
            InitializeComponent();
            // With this subscription the attribute panels are rebuilt each time the view model is
            // replaced.
            DataContextChanged += OnDataContextChanged;
        }

        private void RadDateTimePicker_OnParseDateTimeValue(object sender, Telerik.Windows.Controls.ParseDateTimeEventArgs e)
        {
            if (!e.IsParsingSuccessful)
            {
                // On unparseable input the picker is told that parsing succeeded. The result
                // reverts to the previous value when a due date is set and to null otherwise, so
                // typing "abc" with no due date leaves the field empty.
                e.Result = ViewModel.SelectedDueDate.HasValue ? e.PreviousValue : default(DateTime?);
                e.IsParsingSuccessful = true;
            }
        }

        private void MultiSelector_OnDropDownClosed(object sender, EventArgs e)
        {
            SetIssueDetailsWidth();
            ValidateViewModelInfo();
        }

        private void Selector_OnSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) => SetIssueDetailsWidth();

        private void UseGroupAsCheckbox_OnChecked(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is not ViewModels.IssueDetailsViewModel viewModel)
            {
                return;
            }

            // Checking the visible checkbox clears the group. In any other state, GroupRequired is
            // restored from the project's mandatory-attribute setting.
            if (viewModel.UseGroupAsCheckbox.Show && viewModel.UseGroupAsCheckbox.IsChecked)
            {
                viewModel.Group = string.Empty;
            }
            else
            {
                viewModel.GroupRequired = viewModel.ProjectSettings.IssueMandatoryAttributesIssueGroup;
            }
        }

        private void ValidateViewModelInfo()
        {
            if (this.DataContext is not ViewModels.IssueDetailsViewModel viewModel)
            {
                return;
            }

            viewModel.ValidateIsEmpty();
        }

        private void SetIssueDetailsWidth()
        {
            //------IssueInformationWindow sets widths of the subcontrols on user resizing. Issues with dynamic Attributes add code to setFocus
            //------and dynamic attributes resize issue(Both will cause resizing on issue details. Issuedetails will not resize itself until resizing.)

            IssueInformationWindow? parent = System.Windows.Media.VisualTreeHelper.GetParent(this.Parent).ParentOfType<IssueInformationWindow>();
            // The width is adjusted only when the control sits inside an IssueInformationWindow.
            if (parent is null)
            {
                return;
            }

            var width = (double)System.Windows.Media.VisualTreeHelper.GetParent(Parent).GetValue(FrameworkElement.ActualWidthProperty);
            // Width is applied only when the container reports a non-zero width no larger than
            // this control's current width, so the control can shrink here but never grows. For
            // example, a container of 400 and a control of 500 sets Width to 400.
            if (width == 0 || width > ActualWidth)
            {
                return;
            }

            Width = width;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Removing first keeps panels from the previous view model from piling up next to the
            // new ones.
            RemoveAllCustomAttributePanels();
            PopulateCustomAttributePanels();
        }

        private void RemoveAllCustomAttributePanels()
        {
            // GetAllCustomAttributePanels returns a separate list, so removing from Children
            // inside ForEach does not change the collection being iterated.
            GetAllCustomAttributePanels().ForEach(attribute => MainWrapPanel.Children.Remove(attribute));
        }

        private List<StackPanel> GetAllCustomAttributePanels()
        {
            return MainWrapPanel.Children.OfType<StackPanel>()
               .Where(panel => Equals(panel.Tag, CUSTOM_ATTRIBUTE_TAG))
               .ToList();
        }

        private void PopulateCustomAttributePanels()
        {
            if (ViewModel != null)
            {
                // Attributes of other types are skipped. New panels are appended after the
                // existing children in the order of the view model's list.
                foreach (var attribute in ViewModel.IssueProjectAttributes)
                {
                    if (attribute is ViewModels.IssueProjectAttributes.TextAttributeCreateEditViewModel textAttribute)
                    {
                        var textBoxControl = new Controls.ProjectAttributes.TextAttributeControl { DataContext = textAttribute };
                        StackPanel panel = new() { Children = { textBoxControl }, Tag = CUSTOM_ATTRIBUTE_TAG };
                        MainWrapPanel.Children.Add(panel);
                    }
                    else
                    {
                        if (attribute is ViewModels.IssueProjectAttributes.PredefinedAttributeCreateEditViewModel predefinedAttribute)
                        {
                            var predefinedAttributeControl = new Controls.ProjectAttributes.PredefinedAttributeControl { DataContext = predefinedAttribute };
                            StackPanel panel = new() { Children = { predefinedAttributeControl }, Tag = CUSTOM_ATTRIBUTE_TAG };
                            MainWrapPanel.Children.Add(panel);
                        }
                    }
                }
            }
        }
    }
}
