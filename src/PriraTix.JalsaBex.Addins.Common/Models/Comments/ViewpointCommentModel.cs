using JalsaBex.Common.WebAPI.Models.Model.v2;

namespace PriraTix.JalsaBex.Addins.Common.Models.Comments;

/// <summary>
/// A comment made on one of the issue's viewpoints, shown with the viewpoint's image.
/// </summary>
public class ViewpointCommentModel : IssueCommentModel
{
    private readonly ViewpointSummary viewpoint;

    public ViewpointCommentModel(CommentSummary comment, ViewpointSummary viewpoint)
        : base(comment)
    {
        this.viewpoint = viewpoint;
        // viewpoint must not be null. A missing image leaves both URLs null.
        SnapshotUrl = viewpoint.Image?.Url;
        ThumbnailUrl = viewpoint.Image?.ThumbnailUrl;
    }

    public override int ViewpointId => viewpoint.Id;
}
