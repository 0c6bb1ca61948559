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
        Error,

        /// <summary>
        /// Active: a scheduled task that will run on its trigger.
        /// </summary>
        Active,

        /// <summary>
        /// Registered: a scheduled task built by the add-in, not yet saved.
        /// </summary>
        Registered,

        /// <summary>
        /// Cancelled.
        /// </summary>
        Cancelled,

        /// <summary>
        /// Waiting.
        /// </summary>
        Waiting,

        /// <summary>
        /// Running.
        /// </summary>
        Running,

        /// <summary>
        /// Completed.
        /// </summary>
        Completed
    }
}
