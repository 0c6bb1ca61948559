/*
 * Describes the Revit host to the shared add-in layer. It keeps the Revit version strings,
 * declares the enabled features, add-in type and issue source, and formats metric lengths in the
 * active document's units. The bootstrapper registers it as the container's AddinReferenceBase. On
 * shutdown it disposes the container's ExternalEventHandler before the base shutdown runs.
 */
using System;
using System.Reflection;
using Autodesk.Revit.UI;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Services;
using Unity;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit
{
    public class RevitAddinReference : AddinReferenceBase
    {
        private string softwareReleaseVersion;
        private string softwareRuntimeName;

        /// <summary>
        /// Resolved from the container on every access rather than cached; the bootstrapper
        /// registers the host UIApplication instance.
        /// </summary>
        private static UIApplication UiApplication => IocContainer.Instance.Resolve<UIApplication>();

        public override string SoftwareReleaseVersion => this.softwareReleaseVersion;

        public override string SoftwareRuntimeName => this.softwareRuntimeName;

        /// <summary>
        /// A new SupportedFeatures object is built on every read: the common set plus the
        /// Revit-specific features chained below.
        /// </summary>
        public override SupportedFeatures SupportedFeatures => new SupportedFeatures()
            .EnableCommonFeatures()
            .Enable(AddinFeature.ExportAttributes)
            .Enable(AddinFeature.ExportViewpoints)
            .Enable(AddinFeature.ImportIssues)
            .Enable(AddinFeature.PublishIfcModels)
            .Enable(AddinFeature.ContextMenu)
            .Enable(AddinFeature.ScheduledPublish)
            .Enable(AddinFeature.RevitFromClashReport);

        public override global::JalsaBex.Common.WebAPI.Models.Model.v2.Enums.SettingsAddinType AddinType => global::JalsaBex.Common.WebAPI.Models.Model.v2.Enums.SettingsAddinType.Revit;

        public override global::JalsaBex.Common.WebAPI.Models.Model.v2.Enums.IssueCreationSource IssueCreationSource => global::JalsaBex.Common.WebAPI.Models.Model.v2.Enums.IssueCreationSource.Revit;

        public override AddinMode AddinMode => AddinMode.Addin;

        public override Assembly AddinAssembly => Assembly.GetExecutingAssembly();

        public RevitAddinReference(UIApplication uiApplication)
        {
            // If Application is null, the null-conditional leaves both version fields null; the
            // public setters can replace them later.
            this.SetSoftwareReleaseVersion(uiApplication.Application?.SubVersionNumber);
            this.SetSoftwareRuntimeName(uiApplication.Application?.VersionName);
        }

        public void SetSoftwareReleaseVersion(string version) => this.softwareReleaseVersion = version;

        public void SetSoftwareRuntimeName(string name) => this.softwareRuntimeName = name;

        /// <summary>
        /// Returns null for null input, when no active document is open, or when formatting throws.
        /// Example: 1.0 m becomes about 3.28084 internal feet, which UnitFormatUtils writes in the
        /// document's length units, such as 1000 mm.
        /// </summary>
        public override string TryConvertFromMeters(double? value)
        {
            if (value is null)
                return null;

            // using var disposes the Units object when the method returns.
            using var revitUnits = UiApplication?.ActiveUIDocument?.Document?.GetUnits();
            if (revitUnits is not null)
            {
                try
                {
                    return value.Value.ToFeet().MetersToStringWithUnit(revitUnits);
                }
                catch (Exception)
                {
                }
            }

            return null;
        }

        public override void ShutdownApplicationGracefully()
        {
            var handler = IocContainer.Instance.Resolve<ExternalEventHandler>();
            handler?.Dispose();
            base.ShutdownApplicationGracefully();
        }
    }
}
