// Stand-in for Ookii.Dialogs.Wpf's task dialog buttons, icons and event arguments (not served here), as the add-ins use them.
using System;

namespace Ookii.Dialogs.Wpf
{
    /// <summary>
    /// The kind of a task dialog button: a standard one, or a custom one with its own text.
    /// </summary>
    public enum ButtonType
    {
        Custom,
        Ok,
    }

    /// <summary>
    /// The icon shown beside the main instruction; <see cref="Custom"/> shows none here.
    /// </summary>
    public enum TaskDialogIcon
    {
        Custom,
        Warning,
        Error,
        Information,
    }

    /// <summary>
    /// How the buttons are shown; <see cref="Standard"/> is a row of push buttons.
    /// </summary>
    public enum TaskDialogButtonStyle
    {
        Standard,
    }

    /// <summary>
    /// A button of a <see cref="TaskDialog"/>; <see cref="TaskDialog.ShowDialog()"/> returns the one clicked.
    /// </summary>
    public class TaskDialogButton
    {
        /// <summary>
        /// A standard button, e.g. <see cref="ButtonType.Ok"/>.
        /// </summary>
        public TaskDialogButton(ButtonType type)
        {
            ButtonType = type;
        }

        /// <summary>
        /// A custom button showing <paramref name="text"/>.
        /// </summary>
        public TaskDialogButton(string text)
        {
            ButtonType = ButtonType.Custom;
            Text = text;
        }

        public ButtonType ButtonType { get; }

        /// <summary>
        /// The text of a custom button; null for a standard one.
        /// </summary>
        public string Text { get; }

        /// <summary>
        /// Whether Enter clicks this button.
        /// </summary>
        public bool Default { get; set; }
    }

    public class HyperlinkClickedEventArgs : EventArgs
    {
        public HyperlinkClickedEventArgs(string href)
        {
            Href = href;
        }

        /// <summary>
        /// The href of the clicked &lt;a&gt; link.
        /// </summary>
        public string Href { get; }
    }
}
