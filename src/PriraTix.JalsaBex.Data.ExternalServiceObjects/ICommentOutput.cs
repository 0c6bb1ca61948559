using System;

namespace PriraTix.JalsaBex.Data.ExternalServiceObjects
{
    /// <summary>
    /// A comment as the comment list shows it: on the issue, or on one of its viewpoints.
    /// </summary>
    public interface ICommentOutput
    {
        string AuthorAvatarUrl { get; }

        string AuthorEmail { get; }

        string AuthorTitle { get; }

        DateTime Date { get; }

        string Value { get; }

        int ViewpointId { get; }

        /// <summary>
        /// SnapshotUrl and ThumbnailUrl are the only members with setters, so implementers must let
        /// callers assign them.
        /// </summary>
        string SnapshotUrl { get; set; }

        string ThumbnailUrl { get; set; }
    }
}
