/*
 * Returns the file providers value for the project identified by ProjectId.
 */
using PriraTix.JalsaBex.Common.SharedTypes.Projects;

namespace JalsaBex.Common.WebAPI.Models.Model.v3.Project
{
    public class ProjectFileProvidersResponse
    {
        public int ProjectId { get; set; }
        public ProjectFileProvidersType FileProviders { get; set; }
    }
}
