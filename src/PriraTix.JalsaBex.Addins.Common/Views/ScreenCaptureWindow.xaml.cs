/*
 * Region picker window. On load it shows a wait cursor while the view model prepares its canvas,
 * then switches to a crosshair. Mouse down, move and up drive the view model's drawing, with
 * positions relative to the base image. Escape closes the window.
 */
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Common.Views;

public partial class ScreenCaptureWindow : TypedWindowBase<ScreenCaptureViewModel>
{
    public ScreenCaptureWindow(ScreenCaptureViewModel viewModel) : base(viewModel)
    {
        InitializeComponent();

        PreviewKeyDown += ScreenCaptureWindow_PreviewKeyDown;
        Closing += ScreenCaptureWindow_Closing;
    }

    private void ScreenCaptureWindow_Closing(object? sender, CancelEventArgs args)
    {
        // Mouse.OverrideCursor applies to the whole application, so it is cleared on close to keep
        // the crosshair from staying active elsewhere.
        Mouse.OverrideCursor = null;
    }

    private void ScreenCaptureWindow_PreviewKeyDown(object? sender, KeyEventArgs args)
    {
        if (args.Key == Key.Escape)
        {
            Close();
            // Handling the key stops Escape from reaching other controls.
            args.Handled = true;
        }
    }

    private void ScreenCaptureForm_OnLoaded(object sender, RoutedEventArgs e)
    {
        try
        {
            Mouse.OverrideCursor = Cursors.Wait;

            ViewModel.InitializeCanvas();
            Activate();
        }
        finally
        {
            // The finally block sets the crosshair even if canvas initialization throws.
            Mouse.OverrideCursor = Cursors.Cross;
        }
    }

    private void ScreenCaptureForm_OnMouseDown(object sender, MouseButtonEventArgs e)
    {
        ViewModel.StartDrawing(e.GetPosition(BaseImageControl));
    }

    private void ScreenCaptureForm_OnMouseMove(object sender, MouseEventArgs e)
    {
        ViewModel.UpdateMousePosition(e.GetPosition(BaseImageControl));
    }

    private void ScreenCaptureForm_OnMouseUp(object sender, MouseButtonEventArgs e)
    {
        ViewModel.CompleteDrawing();
    }
}
