namespace JalsaBex.Common.WebAPI.Models.Model.v2.Clash
{
    /// <summary>
    /// IssueStatuses API model.
    /// </summary>
    public class ClashIssueStatuses
    {
        /// <summary>
        /// UniqueId of the clash test.
        /// </summary>
        public string ClashTestUniqueId { get; set; }

        /// <summary>
        /// UniqueId of the clash.
        /// </summary>
        public string ClashUniqueId { get; set; }
        /// <summary>
        /// Id of the issue.
        /// </summary>
        public int IssueId { get; set; }

        /// <summary>
        /// ProjectId of the issue.
        /// </summary>
        public int IssueProjectId { get; set; }

        /// <summary>
        /// Status of the issuer.
        /// </summary>
        public bool IssueIsClosed { get; set; }

        /// <summary>
        /// Status of the issuer.
        /// </summary>
        public bool IssueIsUnlinked { get; set; }

        /// <summary>
        /// Status of the issuer.
        /// </summary>
        public bool IssueIsArchived { get; set; }
    }
}
