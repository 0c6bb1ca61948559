/*
 * Attached Body property that renders an HTML string in a WebBrowser. It calls NavigateToString
 * each time the value changes, and setting the same value again does nothing.
 */
using System.Windows;
using System.Windows.Controls;

namespace PriraTix.JalsaBex.Addins.Common.PresentationUtils
{
    public static class WebBrowserHelper
    {
        public static readonly DependencyProperty BodyProperty =
            DependencyProperty.RegisterAttached("Body", typeof(string), typeof(WebBrowserHelper),
                new PropertyMetadata(OnBodyChanged));

        public static string GetBody(DependencyObject dependencyObject)
        {
            return (string)dependencyObject.GetValue(BodyProperty);
        }

        public static void SetBody(DependencyObject dependencyObject, string body)
        {
            dependencyObject.SetValue(BodyProperty, body);
        }

        private static void OnBodyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The cast throws if the property is attached to anything other than a WebBrowser.
            var webBrowser = (WebBrowser)d;
            var body = (string)e.NewValue;
            // A null or empty body is replaced by a single non-breaking space, so the browser
            // shows a blank page instead of receiving an empty string.
            webBrowser.NavigateToString(string.IsNullOrEmpty(body) ? "&nbsp;" : body);
        }
    }
}
