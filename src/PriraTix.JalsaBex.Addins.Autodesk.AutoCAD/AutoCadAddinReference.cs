/*
 * Describes the AutoCAD host to the common add-in layer: fixed add-in, settings and issue-source
 * kinds, the running AutoCAD version and its display name, the feature set, and conversion of
 * meter values into the active drawing's units. The version table is filled once in the
 * constructor and only read afterwards.
 */
using System.Collections.Generic;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices.Core;
using PriraTix.JalsaBex.Addins.Autodesk.AutoCAD.Helpers;
using PriraTix.JalsaBex.Addins.Common.Models;
using JalsaBex.Common.WebAPI.Models.Model.v2.Enums;

namespace PriraTix.JalsaBex.Addins.Autodesk.AutoCAD
{
	public class AutoCadAddinReference : AddinReferenceBase
	{
		private const string AUTOCAD_ADDIN_NAME = "Autodesk AutoCAD";
		/// <summary>
		/// Maps the "Major.Minor" release string built by SoftwareReleaseVersion to a display name;
		/// any version without an entry is shown as "unknown version".
		/// </summary>
		private readonly Dictionary<string, string> autocadSupportedVersions = new Dictionary<string, string>();

		internal AutoCadAddinReference()
		{
			InitAutoCadSupportedVersion();
		}

		private void InitAutoCadSupportedVersion()
		{
			autocadSupportedVersions.Add("24.1", "Autodesk AutoCAD 2022");
			autocadSupportedVersions.Add("24.2", "Autodesk AutoCAD 2023");
			autocadSupportedVersions.Add("24.3", "Autodesk AutoCAD 2024");
			autocadSupportedVersions.Add("25.0", "Autodesk AutoCAD 2025");
			autocadSupportedVersions.Add("25.1", "Autodesk AutoCAD 2026");
			autocadSupportedVersions.Add("26.0", "Autodesk AutoCAD 2027");
		}

		public override SettingsAddinType AddinType => SettingsAddinType.AutoCad;

		public override IssueCreationSource IssueCreationSource => IssueCreationSource.AutoCad;

		public override AddinMode AddinMode => AddinMode.Addin;

		public override Assembly AddinAssembly => Assembly.GetExecutingAssembly();

		/// <summary>
		/// Only major and minor are used, so a release reporting 24.3 yields the key "24.3"; if
		/// Version is null both parts are empty and the result is ".", which matches no entry.
		/// </summary>
		public override string SoftwareReleaseVersion => $"{Application.Version?.Major.ToString()}.{Application.Version?.Minor.ToString()}";

		public override string SoftwareRuntimeName => autocadSupportedVersions.TryGetValue(SoftwareReleaseVersion, out var version) ? version : "unknown version";

		public override SupportedFeatures SupportedFeatures => new SupportedFeatures().EnableCommonFeatures();

		public override string TryConvertFromMeters(double? value)
		{
			var activeDocument = DocumentHelper.GetActiveDocument();
			// Returns null rather than a number when there is no value or no open drawing whose
			// units could be read.
			if (value == null || activeDocument == null)
				return null;

			// Scales from meters to the drawing's INSUNITS setting, so with millimeter units the
			// factor is 1000 and 2.5 m becomes 2500, then formats it in the current distance
			// format with precision 5.
			double factor = global::Autodesk.AutoCAD.DatabaseServices.UnitsConverter.GetConversionFactor(global::Autodesk.AutoCAD.DatabaseServices.UnitsValue.Meters, activeDocument.Database.Insunits);
			return global::Autodesk.AutoCAD.Runtime.Converter.DistanceToString(value.Value * factor, global::Autodesk.AutoCAD.Runtime.DistanceUnitFormat.Current, 5);
		}
	}
}
