/*
 * Wraps a batch of issues to migrate, and the Issues list carries the ListCannotBeNullOrEmpty
 * validation attribute.
 */
using JalsaBex.Common.WebAPI.Models.Common;
using System.Collections.Generic;

namespace JalsaBex.Common.WebAPI.Models.Model.v3.Migration
{
    public class MigrationIssueBulkInput
    {
        [ListCannotBeNullOrEmpty] public List<MigrationIssueInput> Issues { get; set; }
    }
}
