/*
 * Describes the Tekla Structures add-in to the shared code: the two features it supports, its
 * settings type, issue source, standalone mode, and the running program's version and name.
 */
using System.Reflection;
using PriraTix.JalsaBex.Addins.Common.Models;
using JalsaBex.Common.WebAPI.Models.Model.v2.Enums;
using Tekla.Structures;

namespace PriraTix.JalsaBex.Addins.Trimble.TeklaStructures
{
	public class TeklaAddinReference : AddinReferenceBase
	{
		public override SupportedFeatures SupportedFeatures => new SupportedFeatures().Enable(AddinFeature.RestoreCameraLocation).Enable(AddinFeature.IsolateElements);

		public override SettingsAddinType AddinType => SettingsAddinType.Tekla;

		public override IssueCreationSource IssueCreationSource => IssueCreationSource.Tekla;

		public override AddinMode AddinMode => AddinMode.Standalone;

		public override Assembly AddinAssembly => Assembly.GetExecutingAssembly();

		/// <summary>
		/// The version is read from the running program on each access, and the runtime name is
		/// built from it.
		/// </summary>
		public override string SoftwareReleaseVersion => TeklaStructuresInfo.GetCurrentProgramVersion();

		public override string SoftwareRuntimeName => "Tekla Structures " + this.SoftwareReleaseVersion;

		/// <summary>
		/// A length in the model's unit, millimetres.
		/// </summary>
		public override string TryConvertFromMeters(double? value)
		{
			// Metres become millimetres with at most two decimals, in the current culture: 2.5
			// gives "2500 mm" and 0.0012345 gives "1.23 mm". Null stays null.
			return value == null ? null : $"{value.Value * 1000.0:0.##} mm";
		}
	}
}
