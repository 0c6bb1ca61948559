// Stand-in for Telerik UI for WPF (commercial, not served): the arguments of RadGridView.RowLoaded.
using System;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>The row that has been loaded; its Item is the item it shows.</summary>
    public class RowLoadedEventArgs : EventArgs
    {
        public RowLoadedEventArgs(GridViewRow row)
        {
            Row = row;
        }

        public GridViewRow Row { get; }
    }
}
