/*
 * Code-behind for a Telerik RadGridView control that lists scan results whose rows can expand.
 * When a row loads, its expand toggle is switched to plus/minus style. Unless it is already bound,
 * the toggle's visibility is also bound to the row item's IsExpandable. When row details are shown
 * or hidden, the grid is made one pixel taller. Then, at render priority, it is set to the height
 * of its parent ClashTestsGridSelector, which forces a layout pass.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Views.Controls
{
    public partial class ScanUnlinkedIssueGridSelector : UserControl
    {
        public ScanUnlinkedIssueGridSelector()
        {
            InitializeComponent();
        }

        private void ScanUnlinkedIssueTest_OnRowLoaded(object sender, RowLoadedEventArgs e)
        {
            // A row with no data item has nothing to resolve IsExpandable against, so it is left
            // alone.
            if (e.Row.Item == null)
            {
                return;
            }

            var cells = e.Row.ChildrenOfType<GridViewCell>();

            foreach (var cell in cells)
            {
                var toggleButton = cell.ChildrenOfType<GridViewToggleButton>().FirstOrDefault();
                if (toggleButton == null)
                {
                    continue;
                }

                toggleButton.PresentationMode = GridViewToggleButtonPresentationMode.PlusMinus;
                var binding = BindingOperations.GetBindingExpression(toggleButton, VisibilityProperty);
                // Checking first keeps any Visibility binding the toggle already has instead of
                // replacing it.
                if (binding == null)
                {
                    // The binding has no source, so IsExpandable is resolved against the toggle's
                    // DataContext, and false collapses the button.
                    toggleButton.SetBinding(VisibilityProperty, new Binding { Path = new PropertyPath("IsExpandable"), Converter = new BooleanToVisibilityConverter() });
                }
            }
        }

        private void GridView_RowDetailsVisibilityChanged(object sender, GridViewRowDetailsEventArgs e)
        {
            var gridView = (RadGridView)sender;
            gridView.Height = gridView.ActualHeight + 1;
            // The cast throws if the grid sits inside any other type of parent.
            var resultGroupGroupControl = (ClashTestsGridSelector)gridView.Parent;

            // Deferred to render priority, so the parent's height is applied after the one-pixel
            // change has gone through layout.
            Dispatcher?.BeginInvoke(new Action(() =>
            {
                gridView.Height = resultGroupGroupControl.Height;

            }),
            DispatcherPriority.Render);
        }
    }
}
