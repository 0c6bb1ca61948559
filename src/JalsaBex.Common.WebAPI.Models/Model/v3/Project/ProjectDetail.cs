using System.Collections.Generic;

using JalsaBex.Common.WebAPI.Models.Model.v2;

namespace JalsaBex.Common.WebAPI.Models.Model.v3.Project
{
    /// <summary>
    /// Shares its name with the v2 type it extends, so the v2 base has to be fully qualified.
    /// </summary>
    public class ProjectDetail : Model.v2.ProjectDetail
    {
        /// <summary>
        /// FileSets in the project.
        /// </summary>
        /// <example>[{ id : 12 }]</example>
        public List<ProjectFileSetDetails> ProjectFileSets { get; set; }
    }
}
