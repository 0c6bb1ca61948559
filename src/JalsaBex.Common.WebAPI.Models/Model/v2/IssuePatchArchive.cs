/*
 * Patch body holding a single flag for archiving an issue.
 */
namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class IssuePatchArchive
    {
        public bool ArchiveIssue { get; set; }
    }
}
