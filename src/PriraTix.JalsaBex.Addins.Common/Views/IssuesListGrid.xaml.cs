/*
 * Code-behind for a tile grid of issues that serves as its own DataContext, so the XAML binds to
 * its column and max-width properties and to OpenIssueContextMenuCommand. On resize it
 * recalculates how many 458-pixel slots fit per row and the item widths from that. Buttons toggle
 * context menus below themselves or open them in a custom position. When a menu opens, its items
 * are disabled unless an item is selected or the menu belongs to a button.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace PriraTix.JalsaBex.Addins.Common.Views
{
    /// <summary>
    ///     Interaction logic for IssuesListGrid.xaml
    /// </summary>
    public partial class IssuesListGrid
    {
        /// <summary>
        /// Registered as MaxItemWidth, with a default of 450.
        /// </summary>
        public static readonly DependencyProperty IssueMaxWidthProperty =
            DependencyProperty.Register("MaxItemWidth", typeof(double), typeof(IssuesListGrid), new PropertyMetadata((double)450));

        public static readonly DependencyProperty IssueOverlayMaxWidthProperty =
            DependencyProperty.Register("MaxItemWidthOverlay", typeof(double), typeof(IssuesListGrid), new PropertyMetadata((double)450));

        public static readonly DependencyProperty TileColumnsProperty =
            DependencyProperty.Register("TileColumns", typeof(int), typeof(IssuesListGrid), new PropertyMetadata(1));

        public IssuesListGrid()
        {
            this.InitializeComponent();
            // This makes XAML bindings resolve against this control rather than an inherited view
            // model.
            this.DataContext = this;

            this.OpenIssueContextMenuCommand = new ViewModels.RelayCommand<Button>(this.OpenIssueContextMenuFromButton);
        }

        public int TileColumns
        {
            get => (int)GetValue(TileColumnsProperty);
            set => SetValue(TileColumnsProperty, value);
        }

        public double MaxItemWidth
        {
            get => (double)GetValue(IssueMaxWidthProperty);
            set => SetValue(IssueMaxWidthProperty, value);
        }

        public double MaxItemWidthOverlay
        {
            get => (double)GetValue(IssueOverlayMaxWidthProperty);
            set => SetValue(IssueOverlayMaxWidthProperty, value);
        }

        public ICommand OpenIssueContextMenuCommand { get; private set; }

        private void DropDownButton_Click(object sender, RoutedEventArgs e)
        {
            Button element = sender as Button;
            if (element is null)
            {
                return;
            }

            ContextMenu? contextMenu = element.ContextMenu;
            if (contextMenu is null)
            {
                return;
            }

            // Clicking toggles the menu: an open menu closes, and a closed one opens directly
            // beneath the button.
            if (contextMenu.IsOpen)
            {
                contextMenu.IsOpen = false;
            }
            else
            {
                contextMenu.PlacementTarget = element;
                contextMenu.Placement = PlacementMode.Bottom;
                contextMenu.IsOpen = true;
            }

            e.Handled = true;
            e.Handled = true;
        }

        private void scroll_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var paneWidth = ParentGrid.ActualWidth - SystemParameters.VerticalScrollBarWidth;

            // Integer division by 458 gives the number of columns that fit, with a minimum of one.
            // For example, a 1200-wide grid with a 17-wide scrollbar leaves 1183, giving 2 columns
            // and item widths of at most 1183/2 - 8 = 583.5.
            TileColumns = Math.Max((int)paneWidth / 458, 1);

            MaxItemWidth = paneWidth / TileColumns - 8;
            // The overlay width uses the full grid width, without subtracting the scrollbar or the
            // 8-pixel margin; in the example above it is 600.
            MaxItemWidthOverlay = ParentGrid.ActualWidth / TileColumns;
        }

        private void OpenIssueContextMenuFromButton(Button button)
        {
            var menu = button.ContextMenu as Controls.CustomContextMenu;

            // Nothing happens if the button's menu is not a CustomContextMenu.
            menu?.Show(
                () =>
                {
                    menu.CustomPopupPlacementCallback = PlaceCommentActionsPopup;
                    menu.PlacementTarget = button;
                    menu.Placement = PlacementMode.Custom;
                });
        }

        private static CustomPopupPlacement[] PlaceCommentActionsPopup(Size popupSize, Size targetSize, Point offset)
        {
            // Places the popup's right edge 8 pixels past the button's right edge and 3 pixels
            // below it. For example, a 30x20 button with a 150-wide popup gives (-112, 23)
            // relative to the button.
            CustomPopupPlacement placement = new(new Point(targetSize.Width - popupSize.Width + 8, targetSize.Height + 3), PopupPrimaryAxis.Vertical);
            return new[] { placement };
        }

        private void ContextMenu_OnOpened(object sender, RoutedEventArgs e)
        {
            if (e.Source is ContextMenu contextMenu)
            {
                // A menu on a ListView is enabled only while an item is selected, a menu on a
                // button is always enabled, and any other target disables every item.
                var hasSelectedItem = ((contextMenu.PlacementTarget as ListView)?.SelectedItem != null) || contextMenu.PlacementTarget is Button;
                foreach (var menuItem in contextMenu.Items.OfType<MenuItem>())
                {
                    menuItem.IsEnabled = hasSelectedItem;
                }
            }
        }
    }
}
