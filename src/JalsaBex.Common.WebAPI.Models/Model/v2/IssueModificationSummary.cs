using JalsaBex.Common.WebAPI.Models.Model.v2.Enums;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    /// <summary>
    /// Result of an issue creation or update.
    /// </summary>
    public class IssueModificationSummary
    {
        public int Id { get; set; }

        /// <summary>
        /// Number is kept separate from Id, as on IssueSummary.
        /// </summary>
        public int Number { get; set; }

        public IssueCreationOperationResult OperationResult { get; set; }
    }
}
