/*
 * Patch body holding a single flag for restoring an issue.
 */
namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class IssuePatchRestore
    {
        public bool RestoreIssue { get; set; }
    }
}
