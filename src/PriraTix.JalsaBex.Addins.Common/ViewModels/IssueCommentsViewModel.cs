/*
 * Shows and edits the comment thread of one issue. Loading pulls the issue's own comments and its
 * viewpoints' comments, merges them newest first and places them in CompositeCommentsView. Each
 * plain comment gets its own entry; all comments of one viewpoint are grouped under a single
 * ViewpointCommentsViewModel. Posting creates either a plain issue comment or, when an image is
 * attached, a new viewpoint that carries the comment. Either way the new entry is inserted at the
 * top, the shared IssueDetail is updated and events are raised so other views can refresh. Every
 * command is gated on IsLoading, CanEdit and whether an issue exists.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Models.Comments;
using PriraTix.JalsaBex.Addins.Common.Properties;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.Utils;
using PriraTix.JalsaBex.Addins.Common.Views;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using PriraTix.JalsaBex.Data.Exceptions;
using JalsaBex.Common.Threading;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using v2 = JalsaBex.Common.WebAPI.Models.Model.v2;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels
{
    /// <summary>
    /// IsLoading, OnPropertyChanged, OnOpenFileDialog, OnShowMessage and DisplayUnhandledException
    /// are called unqualified without being declared here, so they come from the ViewModel base.
    /// </summary>
    public class IssueCommentsViewModel : ViewModel
    {
        /// <summary>
        /// True only when the constructor received an issue; the reload and attach commands depend
        /// on it.
        /// </summary>
        private bool areCommentsVisible;
        /// <summary>
        /// Bytes of the image to send with the next post; when null, PostComment takes the plain
        /// comment path instead of creating a viewpoint.
        /// </summary>
        private byte[] imageBeingAdded;
        /// <summary>
        /// Passed to the API together with the image bytes when a viewpoint is created.
        /// </summary>
        private string imageBeingAddedExtension;
        private readonly JalsaBexApiClient apiClient;

        // We keep it as we need to update the property when we add a new comment.
        // There are 2 possible "issue histories" to update: one in jalsabex viewpoints and 
        // the other in issuescard.
        private readonly IssueDetail issue;

        public JalsaBexViewModel JalsaBexViewModel { get; }

        private int ProjectId { get; }

        private string HubId { get; }

        public bool CanEdit { get; }

        /// <summary>
        /// Teams and users that can be mentioned. The same list is handed to every
        /// NewCommentViewModel built here, and PostComment checks mentions against it.
        /// </summary>
        private IList<INotifiableEntity> NotifiableEntities { get; }

        public NewCommentViewModel CommentTextBoxViewModel { get; set; }

        public ICommand PostCommentCommand { get; }

        public ICommand ReloadCommentsCommand { get; }

        public ICommand AttachImageFromFileCommand { get; }

        public ICommand RemoveAttachedImageCommand { get; }

        public event EventHandler<ViewpointCommentCreateEventArgs> ViewpointWithCommentCreated;

        public event EventHandler CommentPosted;

        public event EventHandler UpdateIssuesHistory;

        /// <summary>
        /// Holds CommentViewModel items for plain comments and one ViewpointCommentsViewModel per
        /// viewpoint. Items are ordered newest first on load, and new posts go in at index 0.
        /// </summary>
        public CompositeCollection CompositeCommentsView { get; }

        public byte[] ImageBeingAdded
        {
            get { return imageBeingAdded; }
            // Raising the change notification lets bound views show or hide the attachment
            // preview.
            set
            {
                imageBeingAdded = value;
                OnPropertyChanged("ImageBeingAdded");
            }
        }

        private bool AreCommentsVisible
        {
            get { return areCommentsVisible; }
            set
            {
                areCommentsVisible = value;
                OnPropertyChanged("AreCommentsVisible");
            }
        }

        /// <summary>
        /// Builds the commands. The public constructor chains here, so PostCommentCommand exists
        /// before it is handed to CommentTextBoxViewModel.
        /// </summary>
        private IssueCommentsViewModel()
        {
            // Provisional value; the public constructor overwrites it based on whether an issue
            // was given.
            AreCommentsVisible = true;
            CompositeCommentsView = new CompositeCollection();

            PostCommentCommand = new RelayCommand(
                PostComment,
                CanPostIssueComment);
            ReloadCommentsCommand = new RelayCommand(
                LoadComments,
                (object o) => !IsLoading && AreCommentsVisible);
            // Attaching an image also needs edit rights, while removing one only needs the view to
            // be idle.
            AttachImageFromFileCommand = new RelayCommand(
                AttachImageFromFile,
                (object o) => !IsLoading && AreCommentsVisible && CanEdit);
            RemoveAttachedImageCommand = new RelayCommand(
                RemoveAttachedImage,
                (object o) => !IsLoading);
        }

        /// <summary>
        /// jalsaBexViewModel must have ApiClient, SelectedProject and SelectedHub set. issue may be
        /// null, in which case comments are hidden, nothing is loading and posting stays disabled.
        /// </summary>
        public IssueCommentsViewModel(
            JalsaBexViewModel jalsaBexViewModel,
            IssueDetail issue,
            IssueEditMode editMode)
            : this()
        {
            JalsaBexViewModel = jalsaBexViewModel;
            apiClient = jalsaBexViewModel.ApiClient;
            ProjectId = jalsaBexViewModel.SelectedProject.Id;
            HubId = jalsaBexViewModel.SelectedHub.Id;
            this.issue = issue;

            CanEdit = editMode != IssueEditMode.ViewOnly;
            AreCommentsVisible = issue != null;
            // With an issue, loading starts as true, so the commands stay disabled until
            // SetComments or LoadComments clears it.
            IsLoading = AreCommentsVisible;

            //Needs to be initliazed before CommentTextBoxViewModel
            NotifiableEntities = CreateNotifiableEntities();
            // The text box shares this view model's post command, so its button follows
            // CanPostIssueComment.
            CommentTextBoxViewModel = new NewCommentViewModel(NotifiableEntities)
            {
                PostCommentCommand = PostCommentCommand,
                CanEdit = CanEdit
            };
        }

        /// <summary>
        /// A null file name means the dialog was cancelled and nothing changes. The file is loaded
        /// as an image, size-checked, and re-encoded in its own raw format into ImageBeingAdded.
        /// </summary>
        private void AttachImageFromFile()
        {
            string fileName = OnOpenFileDialog(new OpenFileDialogEventArgs("Image files|*.bmp; *.gif; *.jpg; *.jpeg; *.jpe; *.png; TIFF images; *.tiff; *.tif|All files|*.*"));
            if (fileName != null)
            {
                try
                {
                    using (Image image = Image.FromFile(fileName))
                    {
                        // Either side over 5000 pixels is rejected: 6000x100 fails, while
                        // 5000x5000 passes.
                        if (image.Width > 5000 || image.Height > 5000)
                        {
                            throw new ImageTooBigException();
                        }

                        using (MemoryStream ms = new MemoryStream())
                        {
                            image.Save(ms, image.RawFormat);
                            ImageBeingAdded = ms.ToArray();
                        }
                    }

                    // Path.GetExtension keeps the leading dot, so "shot.jpg" yields ".jpg".
                    imageBeingAddedExtension = Path.GetExtension(fileName);
                }
                catch (ImageTooBigException)
                {
                    MessageBox.Show(
                        Resources.Error_InvalidImageTooBig,
                        Resources.Error_InvalidImageBeingAdded_Title,
                        MessageBoxButton.OK,
                        MessageBoxImage.Error
                        );
                }
                catch (Exception)
                {
                    // Any other failure, such as a file that is not an image, shows a generic
                    // error and leaves the previous attachment as it was.
                    MessageBox.Show(
                        Resources.Error_InvalidImageBeingAdded,
                        Resources.Error_InvalidImageBeingAdded_Title,
                        MessageBoxButton.OK,
                        MessageBoxImage.Error
                        );
                }
            }
        }

        public void AddImageWithSnippingTool()
        {
            ScreenCaptureViewModel screenCaptureViewModel = new ScreenCaptureViewModel();

            ScreenCaptureWindow screenCaptureWindow = new ScreenCaptureWindow(screenCaptureViewModel);
            // Modal, so the captured image is read only after the window closes.
            screenCaptureWindow.ShowDialog();

            // A null capture (nothing taken) keeps any earlier attachment.
            if (screenCaptureViewModel.CapturedImage != null)
            {
                ImageBeingAdded = screenCaptureViewModel.CapturedImage;
                imageBeingAddedExtension = "png";
            }

        }


        private void RemoveAttachedImage()
        {
            // Only the bytes are cleared; the stored extension stays until the next attach or
            // reset.
            ImageBeingAdded = null;
        }

        private void LoadComments()
        {
            // Without an issue there is nothing to fetch.
            if (issue == null)
            {
                return;
            }

            IsLoading = true;
            try
            {
                // Always get comments ordered by date descending.
                var comments = GetAllIssueComments(
                    TaskHelper.RunSync(
                        () => apiClient.GetIssueDetail(new IssueApiContext(HubId, ProjectId, issue.Id))
                        // Get the more up to date issue since it might have changed
                        ));

                SetComments(comments);
            }
            catch (Exception e)
            {
                // Failures are reported and the current list is left untouched, because
                // SetComments is never reached.
                DisplayUnhandledException(Resources.Error_RefreshComments, e);
            }
            finally
            {
                IsLoading = false;
            }
        }

        // Return all comments ordered by date in descending order
        public static IEnumerable<ICommentOutput> GetAllIssueComments(IssueDetail issue)
        {
            // Both lists start empty so a missing kind of comment contributes nothing.
            // IssueComments and Viewpoints must be non-null for the Count checks.
            List<IssueCommentModel> issueComments = new List<IssueCommentModel>();
            List<ViewpointCommentModel> viewpointComments = new List<ViewpointCommentModel>();

            if (issue.IssueComments.Count > 0)
            {
                issueComments = GetIssueComments(issue.IssueComments);
            }
            if (issue.Viewpoints.Count > 0)
            {
                viewpointComments = GetViewpointsComments(issue.Viewpoints);
            }

            // The merged query is lazy and runs when enumerated. Union applies the models' default
            // equality. With dates 3 and 1 from issue comments and 2 from a viewpoint, the result
            // is 3, 2, 1.
            return issueComments.Union<ICommentOutput>(viewpointComments).OrderByDescending(c => c.Date);
        }

        /// <summary>
        /// Flattens every viewpoint's comments into one list. Each model keeps a reference to its
        /// viewpoint so it can be grouped later.
        /// </summary>
        private static List<ViewpointCommentModel> GetViewpointsComments(List<v2.ViewpointSummary> issueViewpoints)
        {
            List<ViewpointCommentModel> viewpointComments = new List<ViewpointCommentModel>();

            foreach (v2.ViewpointSummary viewpoint in issueViewpoints)
            {
                if (viewpoint.Comments.Count == 0)
                {
                    continue;
                }

                foreach (v2.CommentSummary comment in viewpoint.Comments)
                {
                    viewpointComments.Add(new ViewpointCommentModel(comment, viewpoint));
                }
            }

            return viewpointComments;
        }

        private static List<IssueCommentModel> GetIssueComments(List<v2.CommentSummary> issueComments)
        {
            List<IssueCommentModel> issueCommentsList = new List<IssueCommentModel>();
            foreach (v2.CommentSummary comment in issueComments)
            {
                issueCommentsList.Add(new IssueCommentModel(comment));
            }

            return issueCommentsList;
        }

        /// <summary>
        /// Public so a caller holding already-loaded comments can fill the view without a fetch. It
        /// clears the collection and rebuilds it in the given order.
        /// </summary>
        public void SetComments(
            IEnumerable<ICommentOutput> comments)
        {
            CompositeCommentsView.Clear();
            InitializeCommentCollections(comments);

            // Clears the initial loading state set by the constructor.
            IsLoading = false;

            // needed to update the post comment button after updating the issue comment history.
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Scans only the top-level viewpoint groups, so this is true once any comment of that
        /// viewpoint has been shown.
        /// </summary>
        public bool HasCommentsAssociatedToViewpoint(int viewpointId)
        {
            foreach (object item in CompositeCommentsView)
            {
                ViewpointCommentsViewModel vm = item as ViewpointCommentsViewModel;
                if (vm != null && vm.ViewpointId == viewpointId)
                {
                    return true;
                }
            }

            return false;
        }

        private void AddNewIssueViewpointComment(int viewpointId, v2.CommentSummary vpComment)
        {
            // If no viewpoint with that id is found, nothing is added, but the history event is
            // still raised.
            issue.Viewpoints.FirstOrDefault(v => v.Id == viewpointId)?.Comments.Add(vpComment);
            OnUpdateIssuesHistory();
        }

        /// <summary>
        /// Input order is kept. A viewpoint group appears at the position of its first comment in
        /// the sequence. For newest-first input with comments A (plain), B (viewpoint 7), C
        /// (viewpoint 7), the view holds A followed by the group for 7, and C sits inside that
        /// group.
        /// </summary>
        private void InitializeCommentCollections(IEnumerable<ICommentOutput> comments)
        {
            Dictionary<int, ViewpointCommentsViewModel> viewpointCommentsViewModels = new Dictionary<int, ViewpointCommentsViewModel>();
            foreach (ICommentOutput comment in comments)
            {
                if (comment is ViewpointCommentModel)
                {
                    SetViewpointComments(comment, viewpointCommentsViewModels);
                }
                else
                {
                    CompositeCommentsView.Add(new CommentViewModel(comment));
                }
            }
        }

        /// <summary>
        /// The first comment seen for a viewpoint creates its group and is passed to the group's
        /// constructor. Later comments for the same id are appended to ExpandingComments. The
        /// dictionary lives only for one rebuild.
        /// </summary>
        private void SetViewpointComments(ICommentOutput comment, Dictionary<int, ViewpointCommentsViewModel> viewpointCommentsViewModels)
        {
            ViewpointCommentsViewModel viewpoint;
            if (!viewpointCommentsViewModels.TryGetValue(comment.ViewpointId, out viewpoint))
            {
                viewpoint = CreateViewpointCommentsViewModel(comment);
                viewpointCommentsViewModels.Add(comment.ViewpointId, viewpoint);
                CompositeCommentsView.Add(viewpoint);
            }
            else
            {
                viewpoint.ExpandingComments.Add(new CommentViewModel(comment));
            }
        }

        private ViewpointCommentsViewModel CreateViewpointCommentsViewModel(ICommentOutput viewpointComment)
        {
            // Each group gets its own reply box, built from the shared mention list.
            NewCommentViewModel newComment = new NewCommentViewModel(NotifiableEntities)
            {
                CanEdit = CanEdit
            };

            // IssueId falls back to 0 when there is no issue. ToggleLoadingTo lets the group
            // switch this view model's loading state while it calls the API.
            var result = new ViewpointCommentsViewModel(apiClient, viewpointComment, newComment)
            {
                HubId = JalsaBexViewModel.SelectedHub.Id,
                ProjectId = ProjectId,
                IssueId = issue?.Id ?? 0,
                CanEdit = this.CanEdit,
                ToggleLoadingAction = ToggleLoadingTo
            };
            // When a reply is added inside a group, this view model moves the group to the top and
            // records the reply in the issue model.
            result.ViewpointCommentCreated += ReOrderCommentsOnCreatingViewpointComment;
            return result;
        }

        private bool CanPostIssueComment(object parameter)
        {
            // Posting needs edit rights, an issue, non-blank text and no call in progress; text
            // made only of whitespace does not count.
            return CanEdit &&
                   issue != null &&
                   !string.IsNullOrWhiteSpace(CommentTextBoxViewModel.CommentText) &&
                   !IsLoading;
        }

        /// <summary>
        /// async void, so every exception is caught here; nothing propagates to the command.
        /// Loading stays on for the whole call and is turned off in the finally block.
        /// </summary>
        private async void PostComment()
        {
            try
            {
                ToggleLoadingTo(true);

                if (issue == null)
                {
                    // Reported through the catch below as a permissions message, not as a generic
                    // error.
                    throw new PermissionsChangedException();
                }

                // Make sure people are still in the project, remove anyone
                // who has left so we don't try to notify them.
                foreach (int mentionedUserId in CommentTextBoxViewModel.MentionedUsers.ToList())
                {
                    // The loops iterate over ToList snapshots so ids can be removed while looping.
                    // A mention is dropped when its user is no longer in NotifiableEntities, or
                    // when the text no longer contains the indicator followed by the display name.
                    // For example, deleting the name typed after the indicator drops that user.
                    var mentionedUser = NotifiableEntities.OfType<FrontEndUserModel>()
                        .FirstOrDefault(e => e.Id == mentionedUserId);

                    if (mentionedUser == null ||
                        !CommentTextBoxViewModel.CommentText.Contains(CommentTextBoxViewModel.MentionIndicator + mentionedUser.DisplayName))
                    {
                        CommentTextBoxViewModel.MentionedUsers.Remove(mentionedUserId);
                    }
                }

                // Do the same for teams.
                foreach (int mentionedTeamId in CommentTextBoxViewModel.MentionedTeams.ToList())
                {
                    // Same pruning as for users, checked against team display names.
                    var mentionedTeam = NotifiableEntities.OfType<ProjectTeamModel>()
                        .FirstOrDefault(e => e.Id == mentionedTeamId);

                    if (mentionedTeam == null ||
                        !CommentTextBoxViewModel.CommentText.Contains(CommentTextBoxViewModel.MentionIndicator + mentionedTeam.DisplayName))
                    {
                        CommentTextBoxViewModel.MentionedTeams.Remove(mentionedTeamId);
                    }
                }
                // The lists are copied, so clearing the text box's sets afterwards does not empty
                // the request.
                var input = new IssueCommentInput
                {
                    Comment = CommentTextBoxViewModel.CommentText,
                    MentionedUsers = new List<int>(CommentTextBoxViewModel.MentionedUsers),
                    MentionedTeams = new List<int>(CommentTextBoxViewModel.MentionedTeams)
                };

                // Here we need the created viewpoint id so that in case the user wants to 
                // highlight items in the viweport for example we then will have the ids corresponding
                // to the items in the issue viewpoint.
                object result;
                IssueApiContext apiContext = new IssueApiContext(HubId, ProjectId, issue.Id);
                // An attachment turns the post into a new viewpoint created with the image and the
                // comment; otherwise a plain comment is created.
                if (ImageBeingAdded != null)
                {
                    IssueViewpoint viewpointToAdd = ConstructViewpoint();
                    v2.ViewpointSummary createdViewpoint = await apiClient.CreateOrUpdateIssueViewpoint(
                        apiContext, null, viewpointToAdd.ToWebApiViewpointInput(input), ImageBeingAdded, imageBeingAddedExtension);

                    // Updates the shared issue model so other views that use it see the new
                    // viewpoint.
                    issue.Viewpoints.Add(createdViewpoint);
                    // We have just one comment in a new viewpoint so it's the comment just created. 
                    var viewpointComment = new ViewpointCommentModel(createdViewpoint.Comments.FirstOrDefault(), createdViewpoint);
                    AddViewpointToIssue(viewpointToAdd, viewpointComment);

                    // The new item is a group view model, so later replies to this viewpoint nest
                    // under it.
                    result = CreateViewpointCommentsViewModel(viewpointComment);
                }
                else
                {
                    var createdComment = await apiClient.CreateIssueComment(apiContext, input);
                    var comment = new IssueCommentModel(createdComment);

                    // Updates the model instance for the issue card.
                    issue.IssueComments.Add(createdComment);

                    result = new CommentViewModel(comment);
                }

                // Runs only after the API call succeeds, so on failure the text, mentions and
                // image stay in place for a retry.
                ResetCommentTextBoxInfo();
                // Inserted at index 0 to keep the newest-first order without rebuilding the list.
                CompositeCommentsView.Insert(0, result);
                OnCommentPosted();
                OnUpdateIssuesHistory();
            }
            catch (PermissionsChangedException)
            {
                OnShowMessage(
                            new ShowMessageEventArgs(
                                Resources.Error_PermissionsRestrictedSinceLogin,
                                Resources.Title_PermissionError,
                                MessageType.Error,
                                button: MessageButton.OK,
                                width: 200));
            }
            catch (Exception)
            {
                MessageBox.Show(
                        Resources.SateliteChangesError,
                        Resources.Error,
                        MessageBoxButton.OK,
                        MessageBoxImage.Error
                        );
            }
            finally
            {
                ToggleLoadingTo(false);
            }
        }

        /// <summary>
        /// Clears mentions, text and attachment, so the post command's conditions are false until
        /// new text is typed.
        /// </summary>
        private void ResetCommentTextBoxInfo()
        {
            CommentTextBoxViewModel.MentionedUsers.Clear();
            CommentTextBoxViewModel.MentionedTeams.Clear();
            CommentTextBoxViewModel.CommentText = String.Empty;
            ImageBeingAdded = null;
            imageBeingAddedExtension = string.Empty;
        }

        /// <summary>
        /// Captures the current model view through ModelInformationProvider using an empty request.
        /// It sets the view type to SingleImage and returns the result of ApplyChanges.
        /// </summary>
        private IssueViewpoint ConstructViewpoint()
        {
            ModelViewInformationRequested request = new ModelViewInformationRequested();
            ViewpointViewModel viewpointBeingConstructed =
                    JalsaBexViewModel.ModelInformationProvider.BuildViewpointFromActiveView(request);

            viewpointBeingConstructed.Viewpoint.ViewType = ViewType.SingleImage;
            return viewpointBeingConstructed.ApplyChanges();
        }

        /// <summary>
        /// Copies the server-assigned id and image URLs onto the local viewpoint. It then adds a
        /// view model for it under the matching issue in JalsaBexViewModel.Issues.
        /// </summary>
        private void AddViewpointToIssue(IssueViewpoint viewpoint, ViewpointCommentModel comment)
        {
            viewpoint.Id = comment.ViewpointId;
            viewpoint.SnapshotUrl = comment.SnapshotUrl;
            viewpoint.ThumbnailUrl = comment.ThumbnailUrl;

            IssueViewModel issueInJalsaBexView =
                    JalsaBexViewModel.Issues.FirstOrDefault(x => x.Issue.Id == issue.Id);

            ViewpointViewModel addedViewpointViewModel =
                new ViewpointViewModel(viewpoint, issueInJalsaBexView?.Issue);
            // If that issue is not in the list, nothing is added there, but the view model (with a
            // null issue) is still created and announced.
            issueInJalsaBexView?.Viewpoints.Add(addedViewpointViewModel);
            OnViewpointWithCommentCreated(addedViewpointViewModel);
        }


        private void OnViewpointWithCommentCreated(ViewpointViewModel viewpointViewModel)
        {
            ViewpointWithCommentCreated?.Invoke(
                this, new ViewpointCommentCreateEventArgs { ViewpointViewModel = viewpointViewModel });
        }

        private void OnCommentPosted()
        {
            CommentPosted?.Invoke(this, EventArgs.Empty);
        }

        private void OnUpdateIssuesHistory()
        {
            UpdateIssuesHistory?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Finds the first group whose viewpoint matches the event, moves it to index 0 and records
        /// its new comment in the issue model. Groups that do not match are left in place.
        /// </summary>
        private void ReOrderCommentsOnCreatingViewpointComment(object sender, ViewpointCommentCreateEventArgs args)
        {
            int count = 0;
            foreach (object item in CompositeCommentsView)
            {
                ViewpointCommentsViewModel vm = item as ViewpointCommentsViewModel;
                if (vm != null && vm.ViewpointId == args.ViewpointId)
                {
                    //Moves the existing comment to the top of the list
                    CompositeCommentsView.RemoveAt(count);
                    CompositeCommentsView.Insert(0, item);
                    AddNewIssueViewpointComment(args.ViewpointId, vm.AddedApiViewpointComment);
                    return;
                }

                count++;
            }
        }

        /// <summary>
        /// Builds the mention list from project teams and project users, sorted by FullName with
        /// NotifiableEntityComparer.
        /// </summary>
        private List<INotifiableEntity> CreateNotifiableEntities()
        {
            IComparer<string> notifiableComparer = new NotifiableEntityComparer();

            return
                JalsaBexViewModel.Project.ProjectDetail.Teams.Select(x => new ProjectTeamModel(x))
                    .Union<INotifiableEntity>(JalsaBexViewModel.ProjectUsers.Select(x => new FrontEndUserModel(x)))
                    .OrderBy(notifiableEntity => notifiableEntity.FullName, notifiableComparer)
                    .ToList();
        }

        /// <summary>
        /// Method form of the IsLoading setter, used where an action is needed, such as
        /// ToggleLoadingAction on the groups.
        /// </summary>
        private void ToggleLoadingTo(bool value)
        {
            IsLoading = value;
        }
    }
}
