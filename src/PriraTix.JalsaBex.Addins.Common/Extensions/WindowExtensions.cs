/*
 * Helpers for positioning and measuring WPF windows, including centering a window on the monitor
 * that holds it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace PriraTix.JalsaBex.Addins.Common.Extensions
{
  public static class WindowExtensions
  {
    public static void CenterOnScreen(this Window window)
    {
      const double baseDpiScale = 1d;
      var screen = System.Windows.Forms.Screen.FromHandle(new WindowInteropHelper(window).Handle);

      // Use per-window DPI (PresentationSource) instead of global screen DPI so the
      // centering calculation is correct when multiple monitors have different scaling.
      var presentationSource = PresentationSource.FromVisual(window);
      // Falls back to a scale of 1 when the window has no presentation source yet; at 150% scaling
      // M11 is about 0.667.
      var dpiScaleX = presentationSource?.CompositionTarget?.TransformFromDevice.M11 ?? baseDpiScale;

      var deviceAvailableScreenWidth = (int)Math.Floor(screen.WorkingArea.Width * dpiScaleX);
      var deviceAvailableScreenHeight = (int)Math.Floor(screen.WorkingArea.Height * dpiScaleX);

      // For example, a 1920-pixel working area at that scale becomes about 1280 units, so an
      // 800-wide window gets Left of about 240 plus the scaled left offset of the area.
      window.Left = (deviceAvailableScreenWidth - window.Width) / 2 + screen.WorkingArea.Left * dpiScaleX;
      window.Top = (deviceAvailableScreenHeight - window.Height) / 2 + screen.WorkingArea.Top * dpiScaleX;
    }

    public static Size GetContentActualSize(this Window window)
    {
      var content = (FrameworkElement)window.Content;
      return new Size(Math.Max(0, content.ActualWidth), 
                          Math.Max(0, content.ActualHeight));
    }

    /// <summary>
    /// Window size minus the content's rendered size gives the border and title-bar extent, clamped
    /// at zero; the content must be a FrameworkElement or the cast throws.
    /// </summary>
    public static Size GetNonClientSize(this Window window)
    {
      var content = (FrameworkElement)window.Content;
      return new Size(Math.Max(0, window.ActualWidth - content.RenderSize.Width),
                      Math.Max(0, window.ActualHeight - content.RenderSize.Height));
    }
  }
}
