/*
 * Settable cache record for a thumbnail: its file path, a nullable issue modification date and a
 * null-data flag.
 */
using System;

namespace PriraTix.JalsaBex.Addins.Common.Models
{
    internal class ThumbnailCacheMetadata
    {
        public DateTime? LastIssueModificationDate { get; set; }

        public string Filepath { get; set; }

        public bool IsDataNull { get; set; }
    }
}
