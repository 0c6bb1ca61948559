/*
 * Request body carrying the new file providers value for a project.
 */
using PriraTix.JalsaBex.Common.SharedTypes.Projects;

namespace JalsaBex.Common.WebAPI.Models.Model.v3.Project
{
    public class ProjectFileProvidersUpdateRequest
    {
        public ProjectFileProvidersType FileProviders { get; set; }
    }
}
