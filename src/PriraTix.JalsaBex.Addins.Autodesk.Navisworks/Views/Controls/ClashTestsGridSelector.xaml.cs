/*
 * Mirrors the grid's selection into the view model: each change removes deselected tests from
 * SelectedTests and adds newly selected ones.
 */
using System.Windows.Controls;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Models;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.ViewModels;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Views.Controls
{
    /// <summary>
    /// The document's clash tests, the selected rows being the selector's selected tests.
    /// </summary>
    public partial class ClashTestsGridSelector : UserControl
    {
        public ClashTestsGridSelector()
        {
            InitializeComponent();
        }

        private void ClashTestsGrid_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Changes made before the view model is set as DataContext are dropped, so
            // SelectedTests can miss earlier selections.
            if (DataContext is not ClashTestsSelectorViewModel viewModel)
            {
                return;
            }

            // Removals run before additions, so a test both removed and added in one change stays
            // in the list.
            foreach (ClashTestModel test in e.RemovedItems)
            {
                viewModel.SelectedTests.Remove(test);
            }

            foreach (ClashTestModel test in e.AddedItems)
            {
                viewModel.SelectedTests.Add(test);
            }
        }
    }
}
