namespace JalsaBex.Common.WebAPI.Models.Model.v2.Enums
{
    /// <summary>
    /// Status type of ReportTask and WorkerTask.
    /// </summary>
    public enum StatusType
    {
        /// <summary>
        /// Upcoming.
        /// </summary>
        Upcoming = 0,

        /// <summary>
        /// Queued.
        /// </summary>
        Queued,

        /// <summary>
        /// InProgress.
        /// </summary>
        InProgress,

        /// <summary>
        /// Done.
        /// </summary>
        Done,

        /// <summary>
        /// Error.
        /// </summary>
        Error
    }
}
