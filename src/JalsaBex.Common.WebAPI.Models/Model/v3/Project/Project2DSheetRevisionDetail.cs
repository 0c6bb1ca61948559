using System.Collections.Generic;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using JalsaBex.Common.WebAPI.Models.Model.v2.Common;

namespace JalsaBex.Common.WebAPI.Models.Model.v3.Project {
    /// <summary>
    /// Revision summary plus full instance and file set objects; the base class also carries
    /// FileSetIds, so ids and objects travel together.
    /// </summary>
    public class Project2DSheetRevisionDetail : Project2DSheetRevisionSummary {
        /// <summary>
        /// Instances of the 2D Sheet Revision.
        /// </summary>
        /// <example>[{ id : 12 }]</example>
        public IEnumerable<Project2DSheetInstanceDetail> Instances { get; set; }

        /// <summary>
        /// FileSets the 2D Sheet Revision belongs to.
        /// </summary>
        /// <example>[{ id : 12 }]</example>
        public IEnumerable<ProjectFileSetDetails> FileSets { get; set; }
    }
}
