/*
 * A sheet entry with its id, name and an optional parent folder id.
 */
namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class ProjectSheet
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public int? ParentFolderId { get; set; }
    }
}
