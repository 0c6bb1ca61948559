using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Marvin.JsonPatch.Operations;

namespace JalsaBex.Common.WebAPI.Models.Model.v3.Project {
    /// <summary>
    /// Pairs one revision id with patch operations on that revision's file set list.
    /// </summary>
    public class ProjectSheetRevisionsAssociationInput {
        /// <summary>
        /// Revision Id.
        /// </summary>
         [Required] public int RevisionId;

        /// <summary>
        /// Patch operation(s) to add 2D or 3D model.
        /// </summary>
        [Required] public List<Operation<ProjectSheetRevisionsAssociationPatch>> Operations { get; set; }
    }
}
