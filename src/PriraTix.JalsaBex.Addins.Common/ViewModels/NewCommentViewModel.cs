/*
 * Holds the state of a comment input box: the text with change notification, sets of mentioned
 * user and team ids, the entities that can be mentioned, and a post command assigned by the owning
 * view model.
 */
using System.Collections.Generic;
using System.Windows.Input;

using PriraTix.JalsaBex.Addins.Common.Interfaces;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels
{
  public class NewCommentViewModel : ViewModel
  {
    private string commentText;

    public ICommand PostCommentCommand { get; set; }

    public bool CanEdit { get; set; }

    /// <summary>
    /// Sets keep each mentioned id once, even when the same user is mentioned twice.
    /// </summary>
    public HashSet<int> MentionedUsers { get; }
    public HashSet<int> MentionedTeams { get; }
    public IList<INotifiableEntity> NotifiableEntities { get; }

    public string CommentText
    {
      get => commentText;
      set
      {
        commentText = value;
        OnPropertyChanged(nameof(CommentText));
      }
    }

    public string MentionIndicator { get; } = "@";

    public NewCommentViewModel()
    {
      MentionedUsers = new HashSet<int>();
      MentionedTeams = new HashSet<int>();
    }

    public NewCommentViewModel(IList<INotifiableEntity> notifiableEntities) : this()
    {
      // When the parameterless constructor is used instead, NotifiableEntities stays null.
      NotifiableEntities = notifiableEntities;
    }

  }
}
