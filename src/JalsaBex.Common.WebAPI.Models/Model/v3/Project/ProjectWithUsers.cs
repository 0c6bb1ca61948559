/*
 * Adds the list of project users to a v2 project summary.
 */
using JalsaBex.Common.WebAPI.Models.Model.v2;
using System.Collections.Generic;

namespace JalsaBex.Common.WebAPI.Models.Model.v3.Project
{
    public class ProjectWithUsers : ProjectSummary
    {
        public List<ProjectUser> Users { get; set; }
    }
}
