using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace PriraTix.JalsaBex.Addins.Common.Behaviors.NumericalTextBox;

/// <summary>
/// Lets a text box take only the text that matches <see cref="RegularExpression"/> and is at most
/// <see cref="MaxLength"/> characters long, whether typed or pasted.
/// </summary>
public class NumericalTextBoxBehavior : Behavior<TextBox>
{
    /// <summary>
    /// The pattern the whole text must match; any text when empty.
    /// </summary>
    public string RegularExpression { get; set; } = string.Empty;

    /// <summary>
    /// The longest text allowed; no limit when zero.
    /// </summary>
    public int MaxLength { get; set; }

    /// <summary>
    /// Preview events are used so that rejected input is stopped before the text box applies it.
    /// </summary>
    protected override void OnAttached()
    {
        base.OnAttached();
        AssociatedObject.PreviewTextInput += OnPreviewTextInput;
        AssociatedObject.PreviewKeyDown += OnPreviewKeyDown;
        DataObject.AddPastingHandler(AssociatedObject, OnPasting);
    }

    protected override void OnDetaching()
    {
        AssociatedObject.PreviewTextInput -= OnPreviewTextInput;
        AssociatedObject.PreviewKeyDown -= OnPreviewKeyDown;
        DataObject.RemovePastingHandler(AssociatedObject, OnPasting);
        base.OnDetaching();
    }

    private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        // The check runs on the text as it would be after the input replaces the selection.
        // Marking the event handled drops the input.
        e.Handled = !IsValid(GetTextWith(e.Text));
    }

    private void OnPreviewKeyDown(object sender, KeyEventArgs e)
    {
        // A space raises no PreviewTextInput.
        if (e.Key == Key.Space)
        {
            // Marking the key handled keeps the space out of the text.
            e.Handled = !IsValid(GetTextWith(" "));
        }
    }

    private void OnPasting(object sender, DataObjectPastingEventArgs e)
    {
        // A paste with no plain-text data is cancelled as well as one that fails the check.
        if (e.DataObject.GetData(DataFormats.Text) is string pasted && IsValid(GetTextWith(pasted)))
        {
            return;
        }

        e.CancelCommand();
    }

    /// <summary>
    /// Builds the text that would result from replacing the selection at the caret. Example:
    /// "12345" with start 2, length 2 and input "9" gives "1295".
    /// </summary>
    private string GetTextWith(string input)
    {
        var text = AssociatedObject.Text;
        var start = AssociatedObject.SelectionStart;
        return text.Remove(start, AssociatedObject.SelectionLength).Insert(start, input);
    }

    private bool IsValid(string text)
    {
        // A MaxLength of zero or below means no length limit.
        if (MaxLength > 0 && text.Length > MaxLength)
        {
            return false;
        }

        // Regex.IsMatch accepts a match anywhere in the text, so only a pattern anchored with ^
        // and $ constrains the whole text.
        return string.IsNullOrEmpty(RegularExpression) || Regex.IsMatch(text, RegularExpression);
    }
}
