using PriraTix.JalsaBex.Data.ExternalServiceObjects;

using System;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels
{
    /// <summary>
    /// The view model of BCFComments
    /// </summary>
    public class CommentViewModel : ViewModel
    {
        #region Private/Protected Fields

        /// <summary>
        /// Every property reads through this reference without a null check, so an instance built
        /// by the parameterless constructor throws on first property access.
        /// </summary>
        private readonly ICommentOutput comment;

        #endregion

        #region Public Properties

        /// <summary>
        /// Display name of the author.
        /// </summary>
        public string AuthorTitle => comment.AuthorTitle;

        /// <summary>
        /// Email of author.
        /// </summary>
        public string AuthorEmail => comment.AuthorEmail;

        /// <summary>
        /// Date of the comment.
        /// </summary>
        public DateTime Date => comment.Date;

        /// <summary>
        /// The text of the comment.
        /// </summary>
        public string Value => comment.Value;

        /// <summary>
        /// View the avatar url
        /// </summary>
        public string AuthorAvatarAbsoluteUrl => comment.AuthorAvatarUrl;

        /// <summary>
        /// View the SnapshotUrl
        /// </summary>
        public string SnapshotUrl
        {
            get => comment.SnapshotUrl;
            set
            {
                // Writes through to the wrapped comment, so holders of the same ICommentOutput see
                // the new URL; the notification is raised even when the value is unchanged.
                comment.SnapshotUrl = value;
                OnPropertyChanged(nameof(SnapshotUrl));
            }
        }

        /// <summary>
        /// View the ThumbnailUrl
        /// </summary>
        public string ThumbnailUrl
        {
            get => comment.ThumbnailUrl;
            set
            {
                comment.ThumbnailUrl = value;
                OnPropertyChanged(nameof(ThumbnailUrl));
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Create an empty instance of CommentViewModel.
        /// </summary>
        public CommentViewModel()
        {
        }

        /// <summary>
        /// Create a wrapper for the comments.
        /// </summary>
        /// <param name="comment">The comment to wrap.</param>
        public CommentViewModel(ICommentOutput comment)
        {
            // Stored as given; a null here is not rejected and surfaces later in the getters.
            this.comment = comment;
        }

        #endregion
    }
}
