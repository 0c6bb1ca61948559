/*
 * Code-behind for the publish summary user control; it only loads the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Views
{
    /// <summary>
    /// Interaction logic for NavisworksPublishSummaryView.xaml
    /// </summary>
    public partial class NavisworksPublishSummaryView : UserControl
    {
        public NavisworksPublishSummaryView()
        {
            InitializeComponent();
        }
    }
}
