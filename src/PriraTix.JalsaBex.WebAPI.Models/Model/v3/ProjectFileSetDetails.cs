/*
 * Describes a project file set by id and name, plus whether it can be deleted.
 */
namespace PriraTix.JalsaBex.WebAPI.Models.Model.v3
{
    public class ProjectFileSetDetails
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public bool CanDelete { get; set; }
    }
}
