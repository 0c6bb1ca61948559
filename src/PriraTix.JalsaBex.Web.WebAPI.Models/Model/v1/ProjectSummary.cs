/*
 * Full project view. It extends ProjectSummaryInput's Id and Name with the hub id, author,
 * snapshot file, creation and last-modification data, and the project's settings.
 */
using System;

namespace PriraTix.JalsaBex.Web.WebAPI.Models.Model.v1
{
    public class ProjectSummary : ProjectSummaryInput
    {
        public int HubId { get; set; }
        public UserSummary Author { get; set; }
        public File Snapshot { get; set; }
        public DateTime CreationDate { get; set; }
        public int? LastModificationAuthorId { get; set; }
        public DateTime? LastModificationDate { get; set; }
        public ProjectSettings ProjectSettings { get; set; }
    }
}
