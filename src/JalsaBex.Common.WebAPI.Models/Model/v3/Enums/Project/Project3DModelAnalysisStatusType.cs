namespace JalsaBex.Common.WebAPI.Models.Model.v3.Enums.Project
{
    /// <summary>
    /// List of possible Analysis Statuses.
    /// </summary>
    public enum Project3DModelAnalysisStatusType
    {
        /// <summary>
        /// Waiting for project site origin placement.
        /// </summary>
        WaitingForProjectSiteOrigin = 1,

        /// <summary>
        /// Pending analysis.
        /// </summary>
        Queued,

        /// <summary>
        /// Currently processing analysis.
        /// </summary>
        Processing,

        /// <summary>
        /// Processing done without error.
        /// </summary>
        Success,

        /// <summary>
        /// Processing done with an error.
        /// </summary>
        Error
    }
}
