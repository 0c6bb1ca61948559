using System;

namespace JalsaBex.Common.WebAPI.Models.Model.v2.Common
{
    /// <summary>
    /// Attachment API model.
    /// </summary>
    public class Attachment
    {
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the size.
        /// </summary>
        public long? Size { get; set; }

        /// <summary>
        /// Gets or sets the date.
        /// </summary>
        public DateTime? Date { get; set; }

        /// <summary>
        /// Url to be used when accessing attachment blob
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// Date time when url expires, use this to recover an updated Url
        /// </summary>
        public DateTime? UrlExpiration { get; set; }
    }
}
