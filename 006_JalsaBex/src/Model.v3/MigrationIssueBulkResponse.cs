using System.Collections.Generic;

namespace PriraTix.JalsaBex.WebAPI.Models.Model.v3.Migration
{
    public class MigrationIssueBulkResponse
    {
        public List<MigrationIssueResponse> Issues { get; set; }
    }
}
