namespace JalsaBex.Common.WebAPI.Models.Model.v2.Clash
{
    /// <summary>
    /// User credentail API model for creating Issue
    /// </summary>
    public class IssueWithClashCreationInput
    {
        /// <summary>
        /// Issue with all the relevant information to create/update
        /// </summary>
        public IssueSummaryInput Issue { get; set; }

        /// <summary>
        /// ClashGroup created from Navisworks contains injection point ClashGroupInput
        /// </summary>
        public ClashGroupInput ClashGroup { get; set; }
    }
}
