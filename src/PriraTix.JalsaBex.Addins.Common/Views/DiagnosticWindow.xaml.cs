/*
 * Shows diagnostic text in a dialog. The constructor first fills the text box with the passed
 * text, then appends the asynchronously generated diagnostic data when it arrives, switching to
 * the UI thread to do so. The buttons copy all the text or close the dialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PriraTix.JalsaBex.Addins.Common.Services;

namespace PriraTix.JalsaBex.Addins.Common.Views
{
    /// <summary>
    ///     Interaction logic for DiagnosticWindow.xaml
    /// </summary>
    public partial class DiagnosticWindow : Window
    {
        public DiagnosticWindow()
        {
            InitializeComponent();
        }

        public DiagnosticWindow(string? diagnosticText)
        {
            InitializeComponent();
            TextBoxDiagnosticData.Text = diagnosticText;

            // The continuation runs on a thread-pool thread by default, so it goes through
            // SetTextBoxDiagnosticData instead of touching the text box directly.
            DiagnosticService.GenerateDiagnosticDataAsync().ContinueWith(task => SetTextBoxDiagnosticData(task.Result));
        }

        private void SetTextBoxDiagnosticData(string taskResult)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                // Re-enters on the UI thread, and Invoke waits until the append has run.
                this.Dispatcher.Invoke(new Action(() => { this.SetTextBoxDiagnosticData(taskResult); }));
                return;
            }

            TextBoxDiagnosticData.Text += taskResult;
        }

        private void ButtonClose_OnClick(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window that was opened with ShowDialog.
            DialogResult = true;
        }

        private void ButtonCopyToClipboard_OnClick(object sender, RoutedEventArgs e)
        {
            Clipboard.SetText(TextBoxDiagnosticData.Text);
        }
    }
}
