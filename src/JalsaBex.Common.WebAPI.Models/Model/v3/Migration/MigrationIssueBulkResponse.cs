/*
 * Returns the per-issue results of a bulk migration as a single list.
 */
using System.Collections.Generic;

namespace JalsaBex.Common.WebAPI.Models.Model.v3.Migration
{
    public class MigrationIssueBulkResponse
    {
        public List<MigrationIssueResponse> Issues { get; set; }
    }
}
