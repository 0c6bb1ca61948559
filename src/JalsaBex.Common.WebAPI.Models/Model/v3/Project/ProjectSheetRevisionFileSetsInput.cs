using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Marvin.JsonPatch.Operations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JalsaBex.Common.WebAPI.Models.Model.v3.Project
{
    /// <summary>
    /// Id of the ProjectFileSets to associate
    /// </summary>
    /// <example>[ 1,2,3]</example>
    public class ProjectSheetRevisionFileSetsInput
    {
        /// <summary>
        /// FileSetIds the 2D Sheet Revision belong to.
        /// </summary>
        [Required] public ICollection<int> FileSetIds;
    }
}
