/*
 * Adds the project's file sets to the v2 project detail.
 */
using System.Collections.Generic;

namespace PriraTix.JalsaBex.WebAPI.Models.Model.v3
{
    public class ProjectDetail : v2.ProjectDetail
    {
        public List<ProjectFileSetDetails> ProjectFileSets { get; set; }
    }
}
