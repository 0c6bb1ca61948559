/*
 * A template owned by a user and tied to a project, with a sharing flag and its issue filter. It
 * also lists the project users who hold it as their default report or default issue filter
 * template.
 */
using System.Collections.Generic;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class UserTemplateDetail
    {
        public int Id { get; set; }

        public UserSummary User { get; set; }

        public ProjectSummary Project { get; set; }

        public string Name { get; set; }

        public bool IsShared { get; set; }

        public IssueFilterTemplateDetail IssueFilterTemplate { get; set; }

        public List<ProjectUser> DefaultReportTemplateForUsers { get; set; }

        public List<ProjectUser> DefaultIssueFilterTemplateForUsers { get; set; }
    }
}
