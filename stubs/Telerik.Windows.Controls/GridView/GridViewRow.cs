// Stand-in for Telerik UI for WPF (commercial, not served): GridViewRow, a RadGridView row whose cells are GridViewCells.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>A row of a <see cref="RadGridView"/>: a data grid row laid out with <see cref="GridViewCellsPresenter"/>.</summary>
    public class GridViewRow : DataGridRow
    {
        private static readonly ControlTemplate RowTemplate = CreateTemplate();

        public GridViewRow()
        {
            // The template is set as a local value, so a Template setter in a style or theme
            // cannot replace it, whereas Telerik's row takes its template from its theme.
            Template = RowTemplate;
        }

        private static ControlTemplate CreateTemplate()
        {
            var dataGrid = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DataGrid), 1);

            var cells = new FrameworkElementFactory(typeof(GridViewCellsPresenter));
            cells.SetValue(Grid.ColumnProperty, 1);
            cells.SetValue(ItemsControl.ItemsPanelProperty, new TemplateBindingExtension(ItemsPanelProperty));
            cells.SetValue(SnapsToDevicePixelsProperty, new TemplateBindingExtension(SnapsToDevicePixelsProperty));

            var details = new FrameworkElementFactory(typeof(DataGridDetailsPresenter));
            details.SetValue(Grid.ColumnProperty, 1);
            details.SetValue(Grid.RowProperty, 1);
            details.SetValue(VisibilityProperty, new TemplateBindingExtension(DetailsVisibilityProperty));
            details.SetBinding(SelectiveScrollingGrid.SelectiveScrollingOrientationProperty, new Binding(nameof(DataGrid.AreRowDetailsFrozen))
            {
                RelativeSource = dataGrid,
                Converter = DataGrid.RowDetailsScrollingConverter,
                ConverterParameter = SelectiveScrollingOrientation.Vertical
            });

            var header = new FrameworkElementFactory(typeof(DataGridRowHeader));
            header.SetValue(Grid.RowSpanProperty, 2);
            header.SetValue(SelectiveScrollingGrid.SelectiveScrollingOrientationProperty, SelectiveScrollingOrientation.Vertical);
            header.SetBinding(VisibilityProperty, new Binding(nameof(DataGrid.HeadersVisibility))
            {
                RelativeSource = dataGrid,
                Converter = DataGrid.HeadersVisibilityConverter,
                ConverterParameter = DataGridHeadersVisibility.Row
            });

            var grid = new FrameworkElementFactory(typeof(GridViewRowGrid));
            grid.AppendChild(cells);
            grid.AppendChild(details);
            grid.AppendChild(header);

            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
            border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(BorderThicknessProperty));
            border.SetValue(SnapsToDevicePixelsProperty, true);
            border.AppendChild(grid);

            var template = new ControlTemplate(typeof(GridViewRow)) { VisualTree = border };
            template.Seal();
            return template;
        }
    }
}
