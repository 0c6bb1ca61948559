/*
 * Scrolls a ScrollViewer supplied from outside back to the top whenever the bound
 * ViewpointCommentsViewModel raises CommentPosted. The Scroller dependency property holds that
 * viewer, and ViewModel reads DataContext as the comments view model. The DataContextChanged
 * handler attaches ScrollToTop to each new view model of that type.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Common.Views.Controls
{
    /// <summary>
    /// Interaction logic for ViewpointCommentsControl.xaml
    /// </summary>
    public partial class ViewpointCommentsControl
    {
        public static readonly DependencyProperty ScrollerProperty =
            DependencyProperty.Register("Scroller", typeof(ScrollViewer), typeof(ViewpointCommentsControl), new PropertyMetadata(null));

        public ViewpointCommentsControl()
        {
            InitializeComponent();

            DataContextChanged += (sender, args) =>
            {
                if (ViewModel != null)
                {
                    ViewModel.CommentPosted += ScrollToTop;
                }
            };
        }

        public ScrollViewer Scroller
        {
            get { return (ScrollViewer)GetValue(ScrollerProperty); }
            set { SetValue(ScrollerProperty, value); }
        }

        public ViewpointCommentsViewModel? ViewModel
        {
            get { return DataContext as ViewpointCommentsViewModel; }
        }

        private void ScrollToTop(object? sender, EventArgs e)
        {
            // Does nothing while Scroller is unset, since its registered default is null.
            Scroller?.ScrollToTop();
        }
    }
}
