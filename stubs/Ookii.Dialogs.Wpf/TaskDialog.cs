// Stand-in for Ookii.Dialogs.Wpf's TaskDialog (not served here): shows the task dialog as a plain WPF window built in code.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Media;

namespace Ookii.Dialogs.Wpf
{
    /// <summary>
    /// A message dialog with a main instruction, content, optional expanded information, footer and verification
    /// check box, and a row of buttons. <see cref="ShowDialog()"/> returns the button the user clicked, or null
    /// when the window is closed without one.
    /// </summary>
    public class TaskDialog : Component
    {
        private static readonly Regex Anchor = new Regex("<a\\s+href\\s*=\\s*\"([^\"]*)\"\\s*>(.*?)</a>",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);

        public string WindowTitle { get; set; }

        public string MainInstruction { get; set; }

        public string Content { get; set; }

        /// <summary>
        /// Details shown under a collapsed "Details" expander.
        /// </summary>
        public string ExpandedInformation { get; set; }

        public string Footer { get; set; }

        public TaskDialogIcon MainIcon { get; set; }

        /// <summary>
        /// When true, &lt;a href="..."&gt;text&lt;/a&gt; in the content, expanded information and footer is shown
        /// as a link that raises <see cref="HyperlinkClicked"/>.
        /// </summary>
        public bool EnableHyperlinks { get; set; }

        /// <summary>
        /// Width of the dialog's text area in dialog units; 0 lets the dialog choose.
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// Text of the verification check box; no check box when empty.
        /// </summary>
        public string VerificationText { get; set; }

        /// <summary>
        /// The state of the verification check box: its initial state, and after the dialog closes, the user's choice.
        /// </summary>
        public bool IsVerificationChecked { get; set; }

        public TaskDialogButtonStyle ButtonStyle { get; set; }

        public Collection<TaskDialogButton> Buttons { get; } = new Collection<TaskDialogButton>();

        public event EventHandler<HyperlinkClickedEventArgs> HyperlinkClicked;

        /// <summary>
        /// Shows the dialog owned by the application's active window, if any.
        /// </summary>
        public TaskDialogButton ShowDialog()
        {
            var activeWindow = Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);
            return ShowDialog(activeWindow);
        }

        /// <summary>
        /// Shows the dialog owned by <paramref name="owner"/> (may be null).
        /// </summary>
        public TaskDialogButton ShowDialog(Window owner)
        {
            var clicked = new ClickedButton();
            var window = CreateWindow(clicked);
            if (owner != null)
            {
                window.Owner = owner;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }

            window.ShowDialog();
            return clicked.Button;
        }

        /// <summary>
        /// Shows the dialog owned by the native window <paramref name="owner"/> (may be zero).
        /// Non-public: the add-ins' WpfDialogService finds it by reflection (Instance | NonPublic).
        /// </summary>
        private TaskDialogButton ShowDialog(IntPtr owner)
        {
            var clicked = new ClickedButton();
            var window = CreateWindow(clicked);
            if (owner != IntPtr.Zero)
            {
                new WindowInteropHelper(window).Owner = owner;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }

            window.ShowDialog();
            return clicked.Button;
        }

        /// <summary>Holds the button clicked in the window.</summary>
        private sealed class ClickedButton
        {
            public TaskDialogButton Button;
        }

        private Window CreateWindow(ClickedButton clicked)
        {
            // One horizontal dialog unit is about 7/4 pixel with the 9 pt system font at 96 dpi.
            double textWidth = Width > 0 ? Width * 7.0 / 4.0 : 360;
            var window = new Window
            {
                Title = WindowTitle ?? string.Empty,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
            };

            // Main area: icon, main instruction, content, expanded information.
            var text = new StackPanel { Width = textWidth };
            if (!string.IsNullOrEmpty(MainInstruction))
            {
                text.Children.Add(new TextBlock
                {
                    Text = MainInstruction,
                    FontSize = 15,
                    Foreground = new SolidColorBrush(Color.FromRgb(0x00, 0x33, 0x99)),
                    TextWrapping = TextWrapping.Wrap,
                    Margin = new Thickness(0, 0, 0, 8),
                });
            }

            if (!string.IsNullOrEmpty(Content))
            {
                text.Children.Add(CreateText(Content));
            }

            if (!string.IsNullOrEmpty(ExpandedInformation))
            {
                text.Children.Add(new Expander
                {
                    Header = "Details",
                    Content = CreateText(ExpandedInformation),
                    Margin = new Thickness(0, 8, 0, 0),
                });
            }

            var main = new DockPanel { Margin = new Thickness(12), LastChildFill = true };
            var icon = CreateIcon(MainIcon);
            if (icon != null)
            {
                DockPanel.SetDock(icon, Dock.Left);
                main.Children.Add(icon);
            }

            main.Children.Add(text);

            // Bottom bar: verification check box and buttons.
            var bar = new DockPanel { Margin = new Thickness(12, 8, 12, 8), LastChildFill = false };
            CheckBox verification = null;
            if (!string.IsNullOrEmpty(VerificationText))
            {
                verification = new CheckBox
                {
                    Content = VerificationText,
                    IsChecked = IsVerificationChecked,
                    VerticalAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(0, 0, 12, 0),
                };
                DockPanel.SetDock(verification, Dock.Left);
                bar.Children.Add(verification);
            }

            var buttons = new StackPanel { Orientation = Orientation.Horizontal };
            DockPanel.SetDock(buttons, Dock.Right);
            bar.Children.Add(buttons);
            var defaultButton = Buttons.FirstOrDefault(b => b.Default) ?? Buttons.FirstOrDefault();
            foreach (var taskDialogButton in Buttons)
            {
                var button = new Button
                {
                    Content = GetLabel(taskDialogButton),
                    MinWidth = 75,
                    Padding = new Thickness(8, 2, 8, 2),
                    Margin = new Thickness(6, 0, 0, 0),
                    IsDefault = taskDialogButton == defaultButton,
                };
                button.Click += (sender, e) =>
                {
                    clicked.Button = taskDialogButton;
                    window.Close();
                };
                buttons.Children.Add(button);
            }

            var root = new DockPanel { LastChildFill = true };
            if (!string.IsNullOrEmpty(Footer))
            {
                var footer = new Border
                {
                    BorderBrush = SystemColors.ControlDarkBrush,
                    BorderThickness = new Thickness(0, 1, 0, 0),
                    Background = SystemColors.ControlBrush,
                    Padding = new Thickness(12, 8, 12, 8),
                    Child = CreateText(Footer),
                };
                DockPanel.SetDock(footer, Dock.Bottom);
                root.Children.Add(footer);
            }

            var barBorder = new Border
            {
                BorderBrush = SystemColors.ControlDarkBrush,
                BorderThickness = new Thickness(0, 1, 0, 0),
                Background = SystemColors.ControlBrush,
                Child = bar,
            };
            DockPanel.SetDock(barBorder, Dock.Bottom);
            root.Children.Add(barBorder);
            root.Children.Add(main);

            window.Content = root;
            window.Closed += (sender, e) =>
            {
                if (verification != null)
                {
                    IsVerificationChecked = verification.IsChecked == true;
                }
            };
            return window;
        }

        private static string GetLabel(TaskDialogButton button)
        {
            switch (button.ButtonType)
            {
                case ButtonType.Ok:
                    return "OK";
                default:
                    return button.Text ?? string.Empty;
            }
        }

        /// <summary>
        /// A wrapping text block; with <see cref="EnableHyperlinks"/>, its &lt;a href&gt; tags become links.
        /// </summary>
        private TextBlock CreateText(string value)
        {
            var block = new TextBlock { TextWrapping = TextWrapping.Wrap };
            if (!EnableHyperlinks)
            {
                block.Text = value;
                return block;
            }

            int position = 0;
            foreach (Match match in Anchor.Matches(value))
            {
                if (match.Index > position)
                {
                    block.Inlines.Add(new Run(value.Substring(position, match.Index - position)));
                }

                string href = match.Groups[1].Value;
                var link = new Hyperlink(new Run(match.Groups[2].Value));
                link.Click += (sender, e) => HyperlinkClicked?.Invoke(this, new HyperlinkClickedEventArgs(href));
                block.Inlines.Add(link);
                position = match.Index + match.Length;
            }

            if (position < value.Length)
            {
                block.Inlines.Add(new Run(value.Substring(position)));
            }

            return block;
        }

        private static FrameworkElement CreateIcon(TaskDialogIcon icon)
        {
            string glyph;
            Color color;
            switch (icon)
            {
                case TaskDialogIcon.Information:
                    glyph = "i";
                    color = Color.FromRgb(0x1E, 0x6F, 0xD9);
                    break;
                case TaskDialogIcon.Warning:
                    glyph = "!";
                    color = Color.FromRgb(0xE8, 0xA1, 0x00);
                    break;
                case TaskDialogIcon.Error:
                    glyph = "\u00D7";
                    color = Color.FromRgb(0xD0, 0x21, 0x21);
                    break;
                default:
                    return null;
            }

            return new Border
            {
                Width = 32,
                Height = 32,
                CornerRadius = new CornerRadius(16),
                Background = new SolidColorBrush(color),
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness(0, 0, 12, 0),
                Child = new TextBlock
                {
                    Text = glyph,
                    Foreground = Brushes.White,
                    FontSize = 20,
                    FontWeight = FontWeights.Bold,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                },
            };
        }
    }
}
