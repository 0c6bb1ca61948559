namespace JalsaBex.Common.WebAPI.Models.Model.v2.Clash
{
    /// <summary>
    /// User credentail API model for creating Issue
    /// </summary>
    public class IssueWithClashCreationOutput
    {
        /// <summary>
        /// The system operation ID
        /// </summary>
        public string OperationId { get; set; }
    }
}
