namespace PriraTix.JalsaBex.WebAPI.Models.Model.v2
{
    /// <summary>
    /// Project Sheet
    /// </summary>
    public class ProjectSheet
    {
        /// <summary>
        /// ID
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Parent Folder ID
        /// </summary>
        public int? ParentFolderId { get; set; }
    }
}
