/*
 * Wraps the analysis status of a project's 3D model revisions in a response object.
 */
using PriraTix.JalsaBex.WebAPI.Models.Model.v3.Enums.Project;

namespace PriraTix.JalsaBex.WebAPI.Models.Model.v3.Project
{
    public class Project3DModelsRevisionAnalysisStatus
    {
        public Project3DModelAnalysisStatusType RevisionAnalysisStatus { get; set; }
    }
}
