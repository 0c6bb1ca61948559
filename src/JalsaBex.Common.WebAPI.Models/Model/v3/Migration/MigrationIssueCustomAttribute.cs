/*
 * Sets one project attribute on a migrated issue, carrying both a list of selected value ids and a
 * free-text Value.
 */
using System.Collections.Generic;

namespace JalsaBex.Common.WebAPI.Models.Model.v3.Migration
{
    public class MigrationIssueCustomAttribute
    {
        public int ProjectAttributeId { get; set; }

        public List<int> ProjectAttributeValueIds { get; set; }

        public string Value { get; set; }
    }
}
