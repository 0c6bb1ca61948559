/*
 * Carries JSON Patch operations typed to Project3DModelPatch, so their paths address its
 * SiteOrigin, and a null list fails [Required].
 */
using PriraTix.JalsaBex.WebAPI.Models.Model.v2;
using Marvin.JsonPatch.Operations;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace PriraTix.JalsaBex.WebAPI.Models.Model.v3.Project
{
    public class Project3DModelPatchInput
    {
        [Required]
        public List<Operation<Project3DModelPatch>> Operations { get; set; }
    }
}
