/*
 * Code-behind for the viewpoints viewer. It exposes one bindable flag, ShowIsDefaultIndicator, for
 * its XAML and its users to read.
 */
using System.Windows;
using System.Windows.Controls;

namespace PriraTix.JalsaBex.Addins.Common.Views.Controls
{
    /// <summary>
    /// Interaction logic for ViewpointsViewer.xaml
    /// </summary>
    public partial class ViewpointsViewer : UserControl
    {
        /// <summary>
        /// Registered as a dependency property so the flag can be set by binding, style or markup.
        /// Callers that set nothing get false.
        /// </summary>
        public static readonly DependencyProperty ShowIsDefaultIndicatorProperty =
            DependencyProperty.Register("ShowIsDefaultIndicator", typeof(bool), typeof(ViewpointsViewer), new PropertyMetadata(false));

        public bool ShowIsDefaultIndicator
        {
            get { return (bool)GetValue(ShowIsDefaultIndicatorProperty); }
            set { SetValue(ShowIsDefaultIndicatorProperty, value); }
        }

        public ViewpointsViewer()
        {
            InitializeComponent();
        }
    }
}
