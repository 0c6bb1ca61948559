/*
 * Window that hosts the clash-to-issue view for a ClashToIssueViewModel and keeps the window size
 * in user settings. The size saved on close is restored in the constructor that takes the view
 * model. On load, the footer's cancel event is wired to close the window. Activation runs the view
 * model's activation command, and closing also calls CleanupState.
 */
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.ViewModels;
using PriraTix.JalsaBex.Addins.Common.Views;
using System;
using System.Windows;
using NavisApplication = Autodesk.Navisworks.Api.Application;

 namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Views.ClashToIssue
{
    /// <summary>
    /// Interaction logic for ClashToIssueWindow.xaml
    /// </summary>
    public partial class ClashToIssueWindow : TypedWindowBase<ClashToIssueViewModel>
    {
        public ClashToIssueWindow(ClashToIssueViewModel clashToIssueViewModel) : base(clashToIssueViewModel)
        {
            InitializeComponent();
            var size = Properties.Settings.Default.ClashToIssuesWindowSize;
            // Size.Empty is skipped, so the window keeps the dimensions from its XAML.
            if (!size.IsEmpty)
            {
                Width = size.Width;
                Height = size.Height;
            }
            
        }

        //Required to satisfy the xaml designer (has many null arg errors)
        public ClashToIssueWindow()
        {
            InitializeComponent();
        }

        private void ClashToIssueWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Subscribing here, after InitializeComponent has created the named Footer element,
            // lets the footer's cancel close this window.
            Footer.CancelButtonClick += OnCancelButtonClick;
        }

        private void ClashToIssueWindow_OnClosed(object sender, EventArgs e)
        {
            // Width and Height are read at close time, so the last size of a resized window is the
            // one restored next time.
            Properties.Settings.Default.ClashToIssuesWindowSize = new Size(Width, Height);
            Properties.Settings.Default.Save();
            ViewModel?.CleanupState();
        }
        
        /// <summary>
        /// ViewModel is not null-checked here, unlike in the closed handler, so the window needs a
        /// view model whenever it is activated.
        /// </summary>
        private void ClashToIssueWindow_OnActivated(object sender, EventArgs eventArgs) => ViewModel.OnWindowActivatedCommand.Execute(null);

        private void OnCancelButtonClick(object sender, EventArgs e)
        {
            Close();
        }
    }
}
