/*
 * Describes the Navisworks add-in to the shared add-in framework: the features it supports, its
 * type, issue source, mode and assembly, the host's version, and a string conversion of meter
 * values. Version values are read from the running Navisworks application each time, so they
 * reflect the host at call time.
 */
using System;
using System.Reflection;
using PriraTix.JalsaBex.Addins.Common.Models;
using JalsaBex.Common.WebAPI.Models.Model.v2.Enums;
using Autodesk.Navisworks.Api;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks
{
  public class NavisworksAddinReference : AddinReferenceBase
  {
    public override SupportedFeatures SupportedFeatures
    {
      get
      {
        var features = new SupportedFeatures()
          .EnableCommonFeatures()
          .Enable(AddinFeature.AddUpdateIssueAddinFeature)
          .Enable(AddinFeature.ClippingPlanesAddinFeature)
          .Enable(AddinFeature.ClippingSectionBoxAddinFeature)
          .Enable(AddinFeature.ViewpointRestoreAddinFeature)
          .Enable(AddinFeature.IssueCreationFlowStartAddinFeature)
          .Enable(AddinFeature.ModelItemsSelectionByUniqueIdsAddinFeature)
          .Enable(AddinFeature.ActiveSpaceOperationsAddinFeature)
          .Enable(AddinFeature.ModelTranslationAddinFeature);

        // Clash item selection is offered only when a plugin with this ID is found in the host.
        // The feature set is rebuilt on every get.
        if (global::Autodesk.Navisworks.Api.Application.Plugins.FindPlugin("ClashWindowCommand.Navisworks") != null)
          features.Enable(AddinFeature.ClashItemsSelectionByUniqueIdsAddinFeature);

        return features;
      }
    }

    public override SettingsAddinType AddinType => SettingsAddinType.Navisworks;

    public override IssueCreationSource IssueCreationSource => IssueCreationSource.NavisworksAddin;

    public override AddinMode AddinMode => AddinMode.Server;

    public override Assembly AddinAssembly => Assembly.GetExecutingAssembly();

    /// <summary>
    /// Gives "major.minor"; with no version object both parts are empty, so the result is ".".
    /// </summary>
    public override string SoftwareReleaseVersion =>
      $"{(global::Autodesk.Navisworks.Api.Application.Version?.RuntimeMajor)}.{(global::Autodesk.Navisworks.Api.Application.Version?.RuntimeMinor)}";

    public override string SoftwareRuntimeName =>
      global::Autodesk.Navisworks.Api.Application.Version?.RuntimeProductName;

    public override string TryConvertFromMeters(double? value)
    {
      string res = null;

      // A null input returns null, and any exception from the conversion is swallowed instead of
      // reaching the caller.
      if (value != null)
        try
        {
          global::Autodesk.Navisworks.Api.Interop.LcOaUnit.ConvertAndPrettyPrint(value.Value,
            Units.Meters,
            out res,
            true);
        }
        catch (Exception)
        {
          // no operation
        }

      return res;
    }
  }
}
