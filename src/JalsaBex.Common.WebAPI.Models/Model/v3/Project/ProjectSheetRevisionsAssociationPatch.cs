/*
 * Target type for JSON Patch operations that link a revision to file sets. FileSets is a public
 * field, not a property, and holds file set ids.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Marvin.JsonPatch.Operations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JalsaBex.Common.WebAPI.Models.Model.v3.Project {
    public class ProjectSheetRevisionsAssociationPatch {
        /// <summary>
        /// FileSetIds the revision belong to.
        /// </summary>
        public List<int> FileSets;
    }
}
