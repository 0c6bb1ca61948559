/*
 * Hosts a rich text comment editor with an "@"-triggered autocomplete for mentioning users and
 * teams. The constructor wires a plain-text paste handler, a DataContext handler and the
 * autocomplete behavior. The behavior's text and suggestion list are bound through DataContext to
 * a NewCommentViewModel's CommentText and NotifiableEntities. When a suggestion is picked, its Id
 * is added to the view model's mentioned users or mentioned teams, depending on the entity's type.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using PriraTix.JalsaBex.Addins.Common.Behaviors.AutoComplete;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using Microsoft.Xaml.Behaviors;
using Telerik.Windows.Controls;

namespace PriraTix.JalsaBex.Addins.Common.Views.Controls;

public partial class CommentTextBox : IFocusControl
{
    /// <summary>
    /// Created and attached once in the constructor and kept for the control's lifetime.
    /// </summary>
    private readonly RichTextBoxAutoCompleteBehavior richTextBoxAutoCompleteBehavior;

    public CommentTextBox()
    {
        InitializeComponent();
        DataObject.AddPastingHandler(TextBoxNewComment, TextBoxPasting);
        DataContextChanged += CommentTextBox_DataContextChanged;

        // Runs after InitializeComponent so that TextBoxNewComment exists when the behavior
        // attaches to it.
        richTextBoxAutoCompleteBehavior = CreateAutoCompleteBehavior();
        richTextBoxAutoCompleteBehavior.Attach(TextBoxNewComment);
    }

    /// <summary>
    /// Null whenever DataContext is anything other than a NewCommentViewModel.
    /// </summary>
    private NewCommentViewModel ViewModel => DataContext as NewCommentViewModel;

    public void SetInitialFocus()
    {
        TextBoxNewComment.Focus();
    }

    private void CommentTextBox_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (e.NewValue is NewCommentViewModel viewModel)
        {
            // Clears the whole document first because AppendText only adds at the end, so text
            // from a previous view model would otherwise remain.
            new TextRange(TextBoxNewComment.Document.ContentStart, TextBoxNewComment.Document.ContentEnd).Text = "";
            TextBoxNewComment.AppendText(viewModel.CommentText);
        }
    }

    /// <summary>
    /// Pastes only plain text, replacing the selection and placing the caret after it.
    /// CancelCommand always runs, so the default paste never happens: formatting is dropped, and
    /// data with no text format pastes nothing.
    /// </summary>
    private static void TextBoxPasting(object sender, DataObjectPastingEventArgs e)
    {
        var textBox = sender as RichTextBox;
        if (textBox == null)
        {
            return;
        }

        var text = e.DataObject.GetData(DataFormats.Text) as string;
        if (text != null)
        {
            textBox.Selection.Text = text;
            textBox.CaretPosition = textBox.Selection.End;
        }

        e.CancelCommand();
    }

    /// <summary>
    /// Ignores selections that are not INotifiableEntity, have no Id, or are neither a user nor a
    /// team model.
    /// </summary>
    private void RichTextBoxAutoCompleteBehavior_OnSuggestionSelected(object sender,
        DependencyPropertyChangedEventArgs args)
    {
        if (args.NewValue is not INotifiableEntity entity)
        {
            return;
        }

        if (!entity.Id.HasValue)
        {
            return;
        }

        switch (entity)
        {
            case FrontEndUserModel:
                ViewModel.MentionedUsers.Add(entity.Id.Value);
                break;

            case ProjectTeamModel:
                ViewModel.MentionedTeams.Add(entity.Id.Value);
                break;
        }
    }

    /// <summary>
    /// Typing "@" opens the popup, Escape closes it, and Tab or Enter accept the current
    /// suggestion.
    /// </summary>
    private RichTextBoxAutoCompleteBehavior CreateAutoCompleteBehavior()
    {
        var behavior = new RichTextBoxAutoCompleteBehavior
        {
            SelectedItemTextPath = nameof(INotifiableEntity.DisplayName),
            SuggestionFilterTextPath = nameof(INotifiableEntity.FullName),
            SearchTextPath = nameof(INotifiableEntity.SearchName),
            PopupItemTemplate = FindResource("AutoCompletePopupItemTemplate") as DataTemplate,
            PopupContainerStyle = FindResource("AutoCompletePopupContainerStyle") as Style,
            TextSearchMode = TextSearchMode.Contains,
            TextOpened = "@",
            KeysClosed = new[] { Key.Escape },
            KeysReturned = new[] { Key.Tab, Key.Enter }
        };

        behavior.SuggestionSelected += RichTextBoxAutoCompleteBehavior_OnSuggestionSelected;

        // Text/Items on the behavior talks to the ViewModel via bindings.
        BindingOperations.SetBinding(behavior,
            RichTextBoxAutoCompleteBehavior.TextInputProperty,
            new Binding("DataContext.CommentText")
            {
                Source = this,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });

        // Like the text binding, this uses Source = this with a DataContext path, so it follows
        // later DataContext changes.
        BindingOperations.SetBinding(behavior,
            RichTextBoxAutoCompleteBehavior.ItemsSourceProperty,
            new Binding("DataContext.NotifiableEntities")
            {
                Source = this
            });
        return behavior;
    }
}
