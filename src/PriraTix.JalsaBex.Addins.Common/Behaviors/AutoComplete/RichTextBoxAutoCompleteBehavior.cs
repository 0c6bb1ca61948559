using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;
using Telerik.Windows.Controls;

namespace PriraTix.JalsaBex.Addins.Common.Behaviors.AutoComplete;

/// <summary>
/// Typing <see cref="TextOpened"/> in a rich text box opens a popup listing the <see cref="ItemsSource"/> items that
/// match the text typed after it; picking one replaces that text with <see cref="TextOpened"/> and the item's text.
/// <see cref="TextInput"/> follows the plain text of the box.
/// </summary>
public class RichTextBoxAutoCompleteBehavior : Behavior<RichTextBox>
{
    /// <summary>
    /// Binds two-way by default. The callback copies outside changes to TextInput into the
    /// document.
    /// </summary>
    public static readonly DependencyProperty TextInputProperty = DependencyProperty.Register(
        nameof(TextInput), typeof(string), typeof(RichTextBoxAutoCompleteBehavior),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
            (d, _) => ((RichTextBoxAutoCompleteBehavior)d).OnTextInputChanged()));

    public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
        nameof(ItemsSource), typeof(IEnumerable), typeof(RichTextBoxAutoCompleteBehavior));

    /// <summary>
    /// The list cannot take focus, so keyboard focus stays in the rich text box while the popup is
    /// open.
    /// </summary>
    private readonly ListBox listBox = new() { Focusable = false };
    private readonly Popup popup = new() { Placement = PlacementMode.Bottom };

    /// <summary>
    /// Where the <see cref="TextOpened"/> text of the suggestion being typed starts; null when none is.
    /// </summary>
    private TextPointer mentionStart;

    /// <summary>
    /// Set while one side writes to the other, so TextInput and the document do not echo each
    /// change back and forth.
    /// </summary>
    private bool updatingText;

    /// <summary>
    /// Raised when a suggestion is inserted; the new value is the item.
    /// </summary>
    public event SuggestionSelectedHandler SuggestionSelected;

    /// <summary>
    /// The plain text of the box.
    /// </summary>
    public string TextInput
    {
        get => (string)GetValue(TextInputProperty);
        set => SetValue(TextInputProperty, value);
    }

    /// <summary>
    /// The items to suggest.
    /// </summary>
    public IEnumerable ItemsSource
    {
        get => (IEnumerable)GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    /// <summary>
    /// The property whose text is inserted for the chosen item.
    /// </summary>
    public string SelectedItemTextPath { get; set; }

    /// <summary>
    /// A property whose text is matched against the typed text.
    /// </summary>
    public string SuggestionFilterTextPath { get; set; }

    /// <summary>
    /// Another property whose text is matched against the typed text.
    /// </summary>
    public string SearchTextPath { get; set; }

    public DataTemplate PopupItemTemplate { get; set; }

    /// <summary>
    /// The style of the popup's list box.
    /// </summary>
    public Style PopupContainerStyle { get; set; }

    public TextSearchMode TextSearchMode { get; set; }

    /// <summary>
    /// The text that opens the popup.
    /// </summary>
    public string TextOpened { get; set; } = "@";

    /// <summary>
    /// The keys that close the popup. When empty, only focus loss, caret moves or a failed match
    /// close it.
    /// </summary>
    public Key[] KeysClosed { get; set; } = [];

    /// <summary>
    /// The keys that insert the selected item.
    /// </summary>
    public Key[] KeysReturned { get; set; } = [];

    protected override void OnAttached()
    {
        base.OnAttached();
        // The template and style are read once on attach, so setting them later has no effect.
        listBox.ItemTemplate = PopupItemTemplate;
        listBox.Style = PopupContainerStyle;
        listBox.PreviewMouseLeftButtonDown += OnListBoxPreviewMouseLeftButtonDown;
        popup.Child = listBox;
        popup.PlacementTarget = AssociatedObject;
        AssociatedObject.TextChanged += OnTextChanged;
        AssociatedObject.SelectionChanged += OnSelectionChanged;
        AssociatedObject.PreviewKeyDown += OnPreviewKeyDown;
        AssociatedObject.LostKeyboardFocus += OnLostKeyboardFocus;
        // Loads any TextInput value that was set before the behavior was attached.
        OnTextInputChanged();
    }

    protected override void OnDetaching()
    {
        Close();
        listBox.PreviewMouseLeftButtonDown -= OnListBoxPreviewMouseLeftButtonDown;
        popup.PlacementTarget = null;
        AssociatedObject.TextChanged -= OnTextChanged;
        AssociatedObject.SelectionChanged -= OnSelectionChanged;
        AssociatedObject.PreviewKeyDown -= OnPreviewKeyDown;
        AssociatedObject.LostKeyboardFocus -= OnLostKeyboardFocus;
        base.OnDetaching();
    }

    private void OnTextInputChanged()
    {
        // Writing the text replaces the whole document with plain text. So it is skipped when the
        // text already matches, with null treated as empty.
        if (AssociatedObject == null || updatingText || (TextInput ?? string.Empty) == GetText())
        {
            return;
        }

        // Closing first discards mentionStart, which would otherwise point into content about to
        // be replaced.
        Close();
        updatingText = true;
        new TextRange(AssociatedObject.Document.ContentStart, AssociatedObject.Document.ContentEnd).Text = TextInput ?? string.Empty;
        updatingText = false;
    }

    private void OnTextChanged(object sender, TextChangedEventArgs e)
    {
        if (updatingText)
        {
            return;
        }

        updatingText = true;
        // SetCurrentValue keeps an existing binding on TextInput instead of replacing it with a
        // local value.
        SetCurrentValue(TextInputProperty, GetText());
        updatingText = false;

        var caret = AssociatedObject.CaretPosition;
        // Only the text of the current run before the caret is checked. Example: typing "hi @"
        // with TextOpened "@" puts mentionStart just before the "@".
        if (caret.GetTextInRun(LogicalDirection.Backward).EndsWith(TextOpened, StringComparison.Ordinal))
        {
            mentionStart = caret.GetPositionAtOffset(-TextOpened.Length);
        }

        UpdateSuggestions();
    }

    private void OnSelectionChanged(object sender, RoutedEventArgs e)
    {
        if (!updatingText && mentionStart != null)
        {
            UpdateSuggestions();
        }
    }

    private void OnPreviewKeyDown(object sender, KeyEventArgs e)
    {
        // While the popup is closed, every key reaches the box as usual.
        if (!popup.IsOpen)
        {
            return;
        }

        if (e.Key is Key.Down or Key.Up)
        {
            // The index is clamped. Example: with 3 items, Down at index 2 stays at 2, and Up with
            // no selection (-1) goes to 0.
            listBox.SelectedIndex = Math.Max(0, Math.Min(listBox.Items.Count - 1, listBox.SelectedIndex + (e.Key == Key.Down ? 1 : -1)));
            listBox.ScrollIntoView(listBox.SelectedItem);
        }
        else if (KeysReturned.Contains(e.Key) && listBox.SelectedItem != null)
        {
            Insert(listBox.SelectedItem);
        }
        else if (KeysClosed.Contains(e.Key))
        {
            Close();
        }
        else
        {
            // Unhandled keys keep typing into the box.
            return;
        }

        e.Handled = true;
    }

    private void OnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) => Close();

    private void OnListBoxPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // Handled here so that the click neither selects nor takes the focus from the rich text box.
        if (ItemsControl.ContainerFromElement(listBox, (DependencyObject)e.OriginalSource) is ListBoxItem container)
        {
            Insert(listBox.ItemContainerGenerator.ItemFromContainer(container));
            e.Handled = true;
        }
    }

    /// <summary>
    /// Lists the items matching the text typed after <see cref="mentionStart"/>, or closes the popup when the caret
    /// left that text or nothing matches.
    /// </summary>
    private void UpdateSuggestions()
    {
        var caret = AssociatedObject.CaretPosition;
        // A caret before mentionStart yields null, which closes the popup.
        var typed = mentionStart == null || caret.CompareTo(mentionStart) < 0 ? null : new TextRange(mentionStart, caret).Text;
        // Closes when the opening text was deleted or the typed text spans a paragraph break,
        // which TextRange reports as "\r\n".
        if (typed == null || !typed.StartsWith(TextOpened, StringComparison.Ordinal) || typed.Contains("\n"))
        {
            Close();
            return;
        }

        var query = typed.Substring(TextOpened.Length);
        // An item is listed if either path matches. A null ItemsSource closes the popup.
        var items = ItemsSource?.Cast<object>()
            .Where(item => Matches(item, SuggestionFilterTextPath, query) || Matches(item, SearchTextPath, query))
            .ToList();
        if (items == null || items.Count == 0)
        {
            Close();
            return;
        }

        var selected = listBox.SelectedItem;
        listBox.ItemsSource = items;
        // Keeps the previous selection when it is still listed; otherwise IndexOf returns -1 and
        // the first item is selected.
        listBox.SelectedIndex = Math.Max(0, items.IndexOf(selected));
        listBox.ScrollIntoView(listBox.SelectedItem);
        popup.PlacementRectangle = mentionStart.GetCharacterRect(LogicalDirection.Forward);
        popup.IsOpen = true;
    }

    /// <summary>
    /// Replaces the typed text from <see cref="mentionStart"/> with <see cref="TextOpened"/> and the item's text.
    /// </summary>
    private void Insert(object item)
    {
        // The range is taken before Close clears mentionStart.
        var range = new TextRange(mentionStart, AssociatedObject.CaretPosition);
        Close();
        // The trailing space ends the mention. Example: "@jo" with item text "john" becomes "@john
        // ".
        range.Text = TextOpened + GetPathText(item, SelectedItemTextPath) + " ";
        AssociatedObject.CaretPosition = range.End;
        // The event reuses Selector.SelectedItemProperty, with null as the old value and the item
        // as the new one.
        SuggestionSelected?.Invoke(this, new DependencyPropertyChangedEventArgs(Selector.SelectedItemProperty, null, item));
    }

    private void Close()
    {
        mentionStart = null;
        popup.IsOpen = false;
    }

    private bool Matches(object item, string path, string query)
    {
        var text = GetPathText(item, path);
        // Matching ignores case. An empty query matches every item with non-null text, so all
        // items show right after the opening text is typed.
        return text != null && (TextSearchMode == TextSearchMode.Contains
            ? text.IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0
            : text.StartsWith(query, StringComparison.OrdinalIgnoreCase));
    }

    private static string GetPathText(object item, string path) =>
        string.IsNullOrEmpty(path) ? item?.ToString() : item?.GetType().GetProperty(path)?.GetValue(item)?.ToString();

    /// <summary>
    /// The text of the box, without the line break that ends its last paragraph.
    /// </summary>
    private string GetText()
    {
        var text = new TextRange(AssociatedObject.Document.ContentStart, AssociatedObject.Document.ContentEnd).Text;
        // Example: "abc\r\n" becomes "abc", so an empty box reads as an empty string.
        return text.EndsWith("\r\n", StringComparison.Ordinal) ? text.Substring(0, text.Length - 2) : text;
    }
}
