/*
 * Wraps JSON Patch operations on Project3DModelsRevisionPatch. Required fails validation when
 * Operations is null, though an empty list passes.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

using Marvin.JsonPatch.Operations;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace JalsaBex.Common.WebAPI.Models.Model.v3.Project
{
    public class Project3DModelsRevisionPatchInput
    {
        [Required]
        public List<Operation<Project3DModelsRevisionPatch>> Operations { get; set; }
    }
}
