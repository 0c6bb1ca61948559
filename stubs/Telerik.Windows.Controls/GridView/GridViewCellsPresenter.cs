// Stand-in for Telerik UI for WPF (commercial, not served): the part of a GridViewRow that lays out its GridViewCells.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>Lays out the cells of a <see cref="GridViewRow"/>, making each a <see cref="GridViewCell"/>.</summary>
    public class GridViewCellsPresenter : DataGridCellsPresenter
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new GridViewCell();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is GridViewCell;
        }
    }

    /// <summary>The grid of a <see cref="GridViewRow"/>: row header left, cells right, details under the cells.</summary>
    public class GridViewRowGrid : SelectiveScrollingGrid
    {
        public GridViewRowGrid()
        {
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        }
    }
}
