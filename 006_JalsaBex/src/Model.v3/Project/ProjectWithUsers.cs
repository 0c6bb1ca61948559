using PriraTix.JalsaBex.WebAPI.Models.Model.v2;
using System.Collections.Generic;

namespace PriraTix.JalsaBex.WebAPI.Models.Model.v3
{
    public class ProjectWithUsers : ProjectSummary
    {
        public List<ProjectUser> Users { get; set; }
    }
}
