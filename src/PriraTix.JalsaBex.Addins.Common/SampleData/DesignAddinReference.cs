/*
 * Supplies a fixed value for each member it overrides from AddinReferenceBase, so design-time
 * views have an add-in reference without a running host application. It returns the executing
 * assembly, enables all features and uses constant type, mode and version strings.
 */
using PriraTix.JalsaBex.Addins.Common.Models;
using JalsaBex.Common.WebAPI.Models.Model.v2.Enums;

using System.Reflection;

namespace PriraTix.JalsaBex.Addins.Common.SampleData
{
    public class DesignAddinReference : AddinReferenceBase
    {
        public override Assembly AddinAssembly => Assembly.GetExecutingAssembly();
        public override SupportedFeatures SupportedFeatures => new SupportedFeatures().EnableAll();
        public override SettingsAddinType AddinType => SettingsAddinType.AutodeskInventor;
        public override IssueCreationSource IssueCreationSource => IssueCreationSource.None;
        public override AddinMode AddinMode => AddinMode.Addin;
        public override string SoftwareReleaseVersion => "20.0";
        public override string SoftwareRuntimeName => "Dummy Addin Name";
        /// <summary>
        /// Ignores the input, null included, and always returns "0", so any length shown in a
        /// preview reads as zero.
        /// </summary>
        public override string TryConvertFromMeters(double? value) => "0";
    }
}
