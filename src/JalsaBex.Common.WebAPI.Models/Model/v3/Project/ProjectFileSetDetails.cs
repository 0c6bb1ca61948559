namespace JalsaBex.Common.WebAPI.Models.Model.v3.Project
{
    /// <summary>
    /// File set as sent to clients; CanDelete reads false when not set.
    /// </summary>
    public class ProjectFileSetDetails
    {
        /// <summary>
        /// FileSet Id.
        /// <example>1</example> 
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// FileSet name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Indicate if the FileSet is deletable.
        /// </summary>
        /// <example>false</example> 
        public bool CanDelete { get; set; }
    }
}
