/*
 * Builds an immutable comment entry from a Web API comment summary by copying the author, date and
 * text. The image URLs stay unset here, and subclasses set them and override ViewpointId.
 */
using JalsaBex.Common.WebAPI.Models.Model.v2;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;

namespace PriraTix.JalsaBex.Addins.Common.Models.Comments;

/// <summary>
/// A comment made on the issue itself.
/// </summary>
public class IssueCommentModel : ICommentOutput
{
    public IssueCommentModel(CommentSummary comment)
    {
        AuthorAvatarUrl = comment.Author?.AvatarUrl;
        AuthorEmail = comment.Author?.Email;
        // Trim drops the stray space when a name part is missing. With no author at all, the title
        // is empty.
        AuthorTitle = $"{comment.Author?.FirstName} {comment.Author?.LastName}".Trim();
        Date = comment.Date;
        Value = comment.Comment;
    }

    public string AuthorAvatarUrl { get; }

    public string AuthorEmail { get; }

    public string AuthorTitle { get; }

    public DateTime Date { get; }

    public string Value { get; }

    /// <summary>
    /// Zero stands for a comment on the issue rather than on a viewpoint.
    /// </summary>
    public virtual int ViewpointId => 0;

    public string SnapshotUrl { get; set; }

    public string ThumbnailUrl { get; set; }
}
