// Stand-in for Telerik UI for WPF (commercial, not served): GridViewCell, a cell of a RadGridView row.
using System.Windows.Controls;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>A cell of a <see cref="GridViewRow"/>; <see cref="GridViewCellsPresenter"/> makes them.</summary>
    public class GridViewCell : DataGridCell
    {
    }
}
