using PriraTix.JalsaBex.WebAPI.Models.Common;
using System.Collections.Generic;

namespace PriraTix.JalsaBex.WebAPI.Models.Model.v3.Migration
{
    public class MigrationIssueBulkInput
    {
        [ListCannotBeNullOrEmpty] public List<MigrationIssueInput> Issues { get; set; }
    }
}
