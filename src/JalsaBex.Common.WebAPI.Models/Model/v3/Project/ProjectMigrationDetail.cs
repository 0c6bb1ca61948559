using Newtonsoft.Json;

namespace JalsaBex.Common.WebAPI.Models.Model.v3.Project 
{
    /// <summary>
    /// Integer id, unlike the string Id on the creation input.
    /// </summary>
    public class ProjectMigrationDetail
    {
        /// <summary>
        /// ProjectMigration Id corresponding to MD_Project_Migration.
        /// </summary>
        [JsonProperty("id")]
        public int Id { get; set; }
    }
}
