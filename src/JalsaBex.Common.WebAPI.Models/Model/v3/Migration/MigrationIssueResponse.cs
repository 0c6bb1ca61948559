/*
 * Identifies an imported issue by both its id and its number.
 */
namespace JalsaBex.Common.WebAPI.Models.Model.v3.Migration
{
    public class MigrationIssueResponse
    {
        public int IssueId { get; set; }
        public int IssueNumber { get; set; }
    }
}
