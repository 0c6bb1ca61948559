/*
 * Collects the settings and buttons. Build copies them into an Ookii TaskDialog, mapping the
 * dialog type to an icon and opening clicked hyperlinks through the shell. ShowDialog uses the
 * dialog that Build created, so Build must run first. Settings changed after Build do not reach
 * the dialog.
 */
using System.Diagnostics;
using System.Windows;
using Ookii.Dialogs.Wpf;

namespace PriraTix.JalsaBex.Addins.Common.PresentationUtils;

/// <summary>
/// A task dialog with custom buttons: set the texts, add the buttons, <see cref="Build"/>, then <see cref="ShowDialog"/> answers the
/// text of the button clicked (null when the dialog was closed without one).
/// </summary>
public class CustomTaskDialog
{
    private readonly List<TaskDialogButton> buttons = new();
    private TaskDialog taskDialog;

    public string Title { get; set; }

    public string MainInstruction { get; set; }

    public string Content { get; set; }

    public string VerificationText { get; set; }

    public TaskDialogType TaskDialogType { get; set; }

    public bool ContainsHyperlinks { get; set; }

    public bool CanCancelDialog { get; set; }

    /// <summary>
    /// False before Build, when there is no dialog to ask.
    /// </summary>
    public bool IsVerificationChecked => taskDialog?.IsVerificationChecked ?? false;

    public void AddButton(string text, bool isDefault)
    {
        buttons.Add(new TaskDialogButton(text) { Default = isDefault });
    }

    public void Build()
    {
        // Any TaskDialogType other than Warning, Error or Information gets TaskDialogIcon.Custom.
        taskDialog = new TaskDialog
        {
            WindowTitle = Title,
            MainInstruction = MainInstruction,
            Content = Content,
            VerificationText = VerificationText,
            EnableHyperlinks = ContainsHyperlinks,
            MainIcon = TaskDialogType switch
            {
                TaskDialogType.Warning => TaskDialogIcon.Warning,
                TaskDialogType.Error => TaskDialogIcon.Error,
                TaskDialogType.Information => TaskDialogIcon.Information,
                _ => TaskDialogIcon.Custom
            }
        };
        foreach (var button in buttons)
        {
            taskDialog.Buttons.Add(button);
        }

        // UseShellExecute opens the link's href with its default handler, for example a browser
        // for an http link.
        taskDialog.HyperlinkClicked += (_, e) => Process.Start(new ProcessStartInfo { FileName = e.Href, UseShellExecute = true });
    }

    public string ShowDialog(Window owner)
    {
        return taskDialog.ShowDialog(owner)?.Text;
    }
}
