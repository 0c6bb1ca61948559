// Stand-in for Telerik UI for WPF (commercial, not served): RadGridView as the add-ins use it, a DataGrid with RowLoaded and its own row details event.
using System;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Telerik.Windows.Controls
{
    /// <summary>A data grid whose rows are <see cref="GridViewRow"/>s with <see cref="GridViewCell"/>s.</summary>
    public class RadGridView : DataGrid
    {
        /// <summary>Raised once a row is in the visual tree with its cells, each time it shows an item.</summary>
        public event EventHandler<RowLoadedEventArgs> RowLoaded;

        /// <summary>Raised when the details of a row are shown or hidden.</summary>
        public new event EventHandler<GridViewRowDetailsEventArgs> RowDetailsVisibilityChanged;

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new GridViewRow();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is GridViewRow;
        }

        protected override void OnLoadingRow(DataGridRowEventArgs e)
        {
            base.OnLoadingRow(e);
            if (!(e.Row is GridViewRow row))
            {
                return;
            }

            if (row.IsLoaded)
            {
                // A recycled row: already in the tree, now showing another item.
                Dispatcher.BeginInvoke(new Action(() => OnRowLoaded(new RowLoadedEventArgs(row))), System.Windows.Threading.DispatcherPriority.Loaded);
                return;
            }

            RoutedEventHandler loaded = null;
            loaded = (sender, args) =>
            {
                row.Loaded -= loaded;
                OnRowLoaded(new RowLoadedEventArgs(row));
            };
            row.Loaded += loaded;
        }

        protected virtual void OnRowLoaded(RowLoadedEventArgs e)
        {
            RowLoaded?.Invoke(this, e);
        }

        protected override void OnRowDetailsVisibilityChanged(DataGridRowDetailsEventArgs e)
        {
            base.OnRowDetailsVisibilityChanged(e);
            if (e.Row is GridViewRow row)
            {
                RowDetailsVisibilityChanged?.Invoke(this, new GridViewRowDetailsEventArgs(row, e.DetailsElement));
            }
        }
    }
}
