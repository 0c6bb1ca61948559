namespace JalsaBex.Common.WebAPI.Models.Model.v2.Enums
{
    /// <summary>
    /// Frequency type of ReportTask.
    /// </summary>
    public enum FrequencyType
    {
        /// <summary>
        /// OneTime.
        /// </summary>
        OneTime = 0,

        /// <summary>
        /// Daily.
        /// </summary>
        Daily,

        /// <summary>
        /// Weekly.
        /// </summary>
        Weekly,

        /// <summary>
        /// Monthly.
        /// </summary>
        Monthly,

        /// <summary>
        /// Another name of <see cref="OneTime"/>.
        /// </summary>
        RunOnce = OneTime
    }
}
