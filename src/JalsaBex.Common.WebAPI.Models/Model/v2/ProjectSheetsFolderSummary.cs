/*
 * Returned view of a sheets folder, with just its id and name.
 */
namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class ProjectSheetsFolderSummary
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
