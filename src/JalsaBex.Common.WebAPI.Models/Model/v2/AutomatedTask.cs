namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    /// <summary>
    /// A task that the add-ins schedule on a project and the server keeps (automatedtasks).
    /// </summary>
    public class AutomatedTask
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string HubKey { get; set; }

        /// <summary>
        /// Id of the project the task is scheduled on.
        /// </summary>
        public int ProjectId { get; set; }

        public bool IsDeleted { get; set; }
    }
}
