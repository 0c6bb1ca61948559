/*
 * Moves views between the available and selected lists on double-click. It does this by adding to,
 * or removing from, the view model's SelectedViewToPublishViewModels collection.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Common.Views.Controls.ViewsToIssues
{
    public partial class ViewsToPublishSelection
    {
        public ViewsToPublishSelection()
        {
            InitializeComponent();
        }

        private void AvailableItemDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // With no view model, the call is skipped. The selected item is cast with as, so a row
            // of another type arrives as null.
            this.ViewModel?.SelectedViewToPublishViewModels.Add(this.ListViewAvailableViews.SelectedItem as ViewToPublishViewModel);
        }

        private void SelectedItemDoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.ViewModel?.SelectedViewToPublishViewModels.Remove(this.ListViewSelectedViews.SelectedItem as ViewToPublishViewModel);
        }
    }
}
