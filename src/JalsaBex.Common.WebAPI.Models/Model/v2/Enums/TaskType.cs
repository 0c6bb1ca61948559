namespace JalsaBex.Common.WebAPI.Models.Model.v2.Enums
{
    /// <summary>
    /// Task type of WorkerTask.
    /// </summary>
    public enum TaskType
    {
        /// <summary>
        /// PublishRevit.
        /// </summary>
        PublishRevit = 0,

        /// <summary>
        /// Report.
        /// </summary>
        Report,

        /// <summary>
        /// Publish Navisworks.
        /// </summary>
        PublishNavisworks
    }
}
