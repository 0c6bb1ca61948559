/*
 * Groups the clash settings with the statuses and fields to export and the default fields to
 * override.
 */
using Autodesk.Navisworks.Api.Clash;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Models;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Clash.Dtos
{
    /// <summary>The clash-to-issue choices kept per project between runs.</summary>
    public class PersistedClashProperties
    {
        /// <summary>
        /// Each member starts as a new empty object or list, so a freshly built instance has no
        /// null members.
        /// </summary>
        public ClashToIssueSettingsDto ClashSettings { get; set; } = new();

        public List<ClashResultStatus> StatusesToExport { get; set; } = new();

        public List<ClashPropertyField> PropertiesToExport { get; set; } = new();

        public List<ClashPropertyField> DefaultPropertiesToOverride { get; set; } = new();
    }
}
