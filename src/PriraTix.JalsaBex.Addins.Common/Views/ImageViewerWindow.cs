/*
 * Hosts the image viewer view model in a typed window that closes on Escape. Handling the key in
 * the tunnelling preview event keeps it from reaching the controls inside.
 */
using System.Windows.Input;
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Common.Views
{
    public partial class ImageViewerWindow : TypedWindowBase<ImageViewerViewModel>
    {
        public ImageViewerWindow(ImageViewerViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();
            PreviewKeyDown += (sender, args) =>
            {
                if (args.Key == Key.Escape)
                {
                    Close();
                    args.Handled = true;
                }
            };
        }
    }
}
