/*
 * Shows one viewpoint's comment thread: the newest comment held separately, older ones in
 * ExpandingComments, and a text box for replies. Posting sends the text and mention ids to the API
 * for this viewpoint, using the HubId, ProjectId and IssueId set by the owner. On success the
 * previous newest comment moves to the top of the older list, the returned comment becomes the
 * newest, and both events are raised. ToggleLoadingAction is switched on before the request and
 * off afterwards.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Models.Comments;
using PriraTix.JalsaBex.Addins.Common.Properties;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.Utils;
using PriraTix.JalsaBex.Data.Exceptions;
using PriraTix.JalsaBex.Common.SharedTypes;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;

using JalsaBex.Common.WebAPI.Models.Model.v2;

using Path = System.IO.Path;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels
{
  public class ViewpointCommentsViewModel : ViewModel
  {
    private bool areAllCommentsExpanded;
    /// <summary>
    /// Set only by the three-argument constructor; the other constructors also leave
    /// PostViewpointCommentCommand null.
    /// </summary>
    private readonly PriraTix.JalsaBex.Addins.Common.Services.JalsaBexApiClient apiClient;

    public event EventHandler<ViewpointCommentCreateEventArgs> ViewpointCommentCreated;
    public event EventHandler CommentPosted;
    public Action<bool> ToggleLoadingAction { get; set; }

    public int ViewpointId { get; }
    public string ThumbnailImageUrl { get; }
    public string FullSizeImageUrl { get; }
    public NewCommentViewModel CommentTextBoxViewModel { get; set; }
    public CommentViewModel MostRecentComment { get; set; }
    public CommentSummary AddedApiViewpointComment { get; set; }
    public ObservableCollection<CommentViewModel> ExpandingComments { get; }
    public ICommand PostViewpointCommentCommand { get; }
    public bool HasManyComments => ExpandingComments.Any();
    /// <summary>
    /// With three older comments this reads the ShowAllComments resource, then "(3", then the More
    /// resource and ")".
    /// </summary>
    public string ShowMoreText => $"{Resources.ShowAllComments} ({ExpandingComments.Count} {Resources.More})";
    public bool CanEdit { get; set; }
    public string HubId { get; set; }
    public int ProjectId { get; set; }
    /// <summary>
    /// HubId, ProjectId and IssueId must be set before posting, because the request context is
    /// built from them.
    /// </summary>
    public int IssueId { get; set; }

    public bool AreAllCommentsExpanded
    {
      get => areAllCommentsExpanded;
      set
      {
        areAllCommentsExpanded = value;
        OnPropertyChanged(nameof(AreAllCommentsExpanded));
      }
    }
    public ViewpointCommentsViewModel()
    {
      ExpandingComments = new ObservableCollection<CommentViewModel>();
    }

    public ViewpointCommentsViewModel(ICommentOutput comment) : this()
    {
      MostRecentComment = new CommentViewModel(comment);
      ThumbnailImageUrl = comment.ThumbnailUrl;
      FullSizeImageUrl = comment.SnapshotUrl;
      ViewpointId = comment.ViewpointId;
    }

    public ViewpointCommentsViewModel(JalsaBexApiClient apiClient, ICommentOutput comment, NewCommentViewModel newCommentViewModel) :this(comment)
    {
      this.apiClient = apiClient;

      // The command is enabled only when CanEdit is true and the text is not blank or whitespace.
      PostViewpointCommentCommand = new RelayCommand(PostViewpointComment, CanPostComment);
      CommentTextBoxViewModel = newCommentViewModel;
      // The text box posts through this command, so its enabled state follows CanPostComment.
      CommentTextBoxViewModel.PostCommentCommand = PostViewpointCommentCommand;
    }

    private bool CanPostComment(object parameter)
    {
      return CanEdit && !string.IsNullOrWhiteSpace(CommentTextBoxViewModel.CommentText);
    }

    private async void PostViewpointComment()
    {
      try
      {
        // ToggleLoadingAction must be assigned, because it is called directly here and in finally.
        ToggleLoadingAction(true);

        var inputComment = new IssueCommentInput()
        {
          Comment = CommentTextBoxViewModel.CommentText,
          MentionedUsers = new List<int>(CommentTextBoxViewModel.MentionedUsers),
          MentionedTeams = new List<int>(CommentTextBoxViewModel.MentionedTeams)
        };

        var projectApiContext = new IssueApiContext(HubId, ProjectId, IssueId);

        AddedApiViewpointComment = await apiClient.CreateViewpointComment(projectApiContext, ViewpointId, inputComment);

        // Reached only after the API call succeeds, so a failed post keeps the typed text and
        // mentions.
        ResetCommentTextBoxInfo();

        // The insert must come before MostRecentComment is replaced, or the previous newest
        // comment would be lost.
        ExpandingComments.Insert(0, MostRecentComment);
        MostRecentComment = new CommentViewModel(new IssueCommentModel(AddedApiViewpointComment));

        OnViewpointCommentCreated();
        OnCommentPosted();
      }
      catch (PermissionsChangedException)
      {
        // A permissions change is reported through OnShowMessage; any other error shows a
        // MessageBox directly.
        OnShowMessage(new ShowMessageEventArgs(Resources.Error_PermissionsRestrictedSinceLogin, Resources.Title_PermissionError, MessageType.Error, MessageButton.OK, 200));
      }
      catch (Exception)
      {
        MessageBox.Show(Resources.SateliteChangesError, Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
      }
      finally
      {
        ToggleLoadingAction(false);
      }
    }

    private void ResetCommentTextBoxInfo()
    {
      CommentTextBoxViewModel.MentionedUsers.Clear();
      CommentTextBoxViewModel.MentionedTeams.Clear();
      CommentTextBoxViewModel.CommentText = string.Empty;
    }

    private void OnViewpointCommentCreated()
    {
      ViewpointCommentCreated?.Invoke(this, new ViewpointCommentCreateEventArgs {ViewpointId = ViewpointId} );
    }

    private void OnCommentPosted()
    {
      CommentPosted?.Invoke(this, EventArgs.Empty);
    }

  }
}
