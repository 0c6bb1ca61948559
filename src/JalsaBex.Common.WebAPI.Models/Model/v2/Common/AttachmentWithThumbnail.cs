using System;

namespace JalsaBex.Common.WebAPI.Models.Model.v2.Common
{
    /// <summary>
    /// Attachment with thumbnail info API model.
    /// </summary>
    public class AttachmentWithThumbnail : Attachment
    {
        /// <summary>
        /// Gets or sets the url of the thumbnail.
        /// </summary>
        public string ThumbnailUrl { get; set; }

        /// <summary>
        /// Gets or sets the expiration of teh url of the thumbnail.
        /// </summary>
        public DateTime? ThumbnailUrlExpiration { get; set; }
    }
}
