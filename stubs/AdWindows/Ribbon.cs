// Stand-in for AdWindows' ribbon (Autodesk.Windows, shipped with the Autodesk hosts; not served here): tabs, panels, panel sources and items as plain collections.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Autodesk.Windows
{
    /// <summary>
    /// The host's ribbon and main window. The host sets them when it starts; outside a host the ribbon is empty and the
    /// window handle is zero.
    /// </summary>
    public static class ComponentManager
    {
        public static IntPtr ApplicationWindow { get; set; }

        public static RibbonControl Ribbon { get; set; } = new RibbonControl();
    }

    public class RibbonControl
    {
        public ObservableCollection<RibbonTab> Tabs { get; } = new ObservableCollection<RibbonTab>();
    }

    public class RibbonTab
    {
        public string Id { get; set; }

        public string Title { get; set; }

        public ObservableCollection<RibbonPanel> Panels { get; } = new ObservableCollection<RibbonPanel>();
    }

    public class RibbonPanel
    {
        public RibbonPanelSource Source { get; set; }

        public bool IsVisible { get; set; } = true;
    }

    public class RibbonPanelSource
    {
        private ICollectionView itemsView;

        public string Id { get; set; }

        public string Title { get; set; }

        public RibbonItemCollection Items { get; } = new RibbonItemCollection();

        /// <summary>
        /// The view of <see cref="Items"/> the ribbon draws; refreshing it redraws the items.
        /// </summary>
        public ICollectionView ItemsView => itemsView ?? (itemsView = CollectionViewSource.GetDefaultView(Items));
    }

    public class RibbonItemCollection : ObservableCollection<RibbonItem>
    {
        public void AddRange(IEnumerable<RibbonItem> items)
        {
            foreach (var item in items)
            {
                Add(item);
            }
        }
    }

    public enum RibbonItemSize
    {
        Standard,
        Large,
    }

    public class RibbonItem
    {
        public string Id { get; set; }

        public string Text { get; set; }

        public bool ShowText { get; set; }

        public bool ShowImage { get; set; }

        public ImageSource LargeImage { get; set; }

        public Orientation Orientation { get; set; }

        public RibbonItemSize Size { get; set; }
    }

    public class RibbonButton : RibbonItem
    {
        public ICommand CommandHandler { get; set; }

        public bool IsCheckable { get; set; }

        public bool IsChecked { get; set; }
    }

    public class RibbonSeparator : RibbonItem
    {
    }
}
