/*
 * One Role paired with a list of user ids and a list of project ids. No attribute requires either
 * list, so either may arrive null or empty.
 */
using PriraTix.JalsaBex.Web.WebAPI.Models.Model.v1.Enums;
using System.Collections.Generic;

namespace PriraTix.JalsaBex.Web.WebAPI.Models.Model.v1.Project
{
    public class ProjectUserBatchAssign
    {
        public IEnumerable<int> Users { get; set; }
        public IEnumerable<int> Projects { get; set; }
        public ProjectRole Role { get; set; }
    }
}
