namespace PriraTix.JalsaBex.WebAPI.Models.Model.v3
{
    /// <summary>
    /// Input for creating several hub users at once, with addresses built from EmailPrefix and
    /// EmailDomain.
    /// </summary>
    public class AddBatchHubUsersPost
    {
        /// <summary>
        /// For example, if you set EmailPrefix "automationuser" and EmailDomain "company.example", the emails generated for users will be "automationuser1@company.example", "automationuser2@company.example", etc...
        /// </summary>
        public string EmailPrefix { get; set; }
        public string EmailDomain { get; set; }
        /// <summary>
        /// With a value of 3, three accounts are requested, numbered 1 to 3 after the prefix.
        /// </summary>
        public int NumberOfAccountsToCreate { get; set; }
    }
}
