namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    /// <summary>
    /// A history entry that can also replace the task's general configuration.
    /// </summary>
    public class AutomatedTaskHistoryEntryWithUpdateInput : AutomatedTaskHistoryData
    {
        /// <summary>
        /// Replaces the task's general configuration when set.
        /// </summary>
        public string GeneralConfig { get; set; }
    }
}
