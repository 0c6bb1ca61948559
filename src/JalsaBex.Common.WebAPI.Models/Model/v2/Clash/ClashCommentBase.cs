using System;

namespace JalsaBex.Common.WebAPI.Models.Model.v2.Clash
{
    /// <summary>
    /// Clash Comment API Base Model.
    /// </summary>
    public class ClashCommentBase
    {
        /// <summary>
        /// Unique ID, used to identify Comments. Unique ID format must be UUID.
        /// </summary>
        public string UniqueId { get; set; }

        /// <summary>
        /// Content.
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// Date.
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// Email of author.
        /// </summary>
        public string Author { get; set; }
    }
}
