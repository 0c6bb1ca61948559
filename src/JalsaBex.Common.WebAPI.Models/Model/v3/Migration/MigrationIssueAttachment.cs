/*
 * Carries one attachment of a migrated issue as a file name plus the URL it can be fetched from.
 */
using System.ComponentModel.DataAnnotations;

namespace JalsaBex.Common.WebAPI.Models.Model.v3.Migration
{
    public class MigrationIssueAttachment
    {
        public string FileName { get; set; }
        public string Url { get; set; }
    }
}
