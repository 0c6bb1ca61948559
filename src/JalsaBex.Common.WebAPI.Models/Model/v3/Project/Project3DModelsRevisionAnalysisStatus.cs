/*
 * Carries the analysis status of a 3D model revision as one enum value.
 */
using JalsaBex.Common.WebAPI.Models.Model.v3.Enums.Project;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace JalsaBex.Common.WebAPI.Models.Model.v3.Project
{
    public class Project3DModelsRevisionAnalysisStatus
    {
        public Project3DModelAnalysisStatusType RevisionAnalysisStatus { get; set; }
    }
}
