// Stand-in for Telerik UI for WPF (commercial, not served): the arguments of RadGridView.RowDetailsVisibilityChanged.
using System;
using System.Windows;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>The row whose details were shown or hidden, and the element that shows them.</summary>
    public class GridViewRowDetailsEventArgs : EventArgs
    {
        public GridViewRowDetailsEventArgs(GridViewRow row, FrameworkElement detailsElement)
        {
            Row = row;
            DetailsElement = detailsElement;
        }

        public GridViewRow Row { get; }

        public FrameworkElement DetailsElement { get; }
    }
}
