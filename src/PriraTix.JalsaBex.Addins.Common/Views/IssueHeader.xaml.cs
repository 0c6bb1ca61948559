/*
 * Header of the issue form. It gives initial focus to the title box through IFocusControl and, as
 * the title text changes, fits its width to its container.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PriraTix.JalsaBex.Addins.Common.Views
{
    /// <summary>
    ///     Interaction logic for IssueHeader.xaml
    /// </summary>
    public partial class IssueHeader : IFocusControl
    {
        public IssueHeader()
        {
            this.InitializeComponent();
        }

        public void SetInitialFocus()
        {
            TextboxTitle.Focus();
        }

        private void TextboxTitle_TextChanged(object sender, TextChangedEventArgs e)
        {
            DependencyObject parent = VisualTreeHelper.GetParent(Parent);

            if (parent is null)
            {
                return;
            }

            var width = (double)parent.GetValue(ActualWidthProperty);
            // A zero container width, or one larger than this control, leaves Width untouched;
            // otherwise Width takes the container's width.
            if (width is 0 || width > ActualWidth)
            {
                return;
            }

            Width = width;
        }
    }
}
