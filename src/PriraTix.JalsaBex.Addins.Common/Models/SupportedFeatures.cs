/*
 * Collects the features an add-in offers in a set. The set is built by chaining Enable calls, each
 * of which returns the same instance, and IsSupported checks membership.
 */
namespace PriraTix.JalsaBex.Addins.Common.Models;

/// <summary>
/// The <see cref="AddinFeature"/>s an add-in offers.
/// </summary>
public class SupportedFeatures
{
    /// <summary>
    /// A set, so enabling a feature twice keeps one entry.
    /// </summary>
    private readonly HashSet<AddinFeature> features = new();

    public bool IsSupported(AddinFeature feature) => features.Contains(feature);

    public SupportedFeatures Enable(AddinFeature feature)
    {
        features.Add(feature);
        return this;
    }

    /// <summary>
    /// The viewpoint features every host offers.
    /// </summary>
    public SupportedFeatures EnableCommonFeatures() =>
        Enable(AddinFeature.SaveViewState)
            .Enable(AddinFeature.RestoreViewState)
            .Enable(AddinFeature.RestoreCameraLocation)
            .Enable(AddinFeature.RestoreElementVisibility)
            .Enable(AddinFeature.RestoreSectioning)
            .Enable(AddinFeature.IsolateElements);

    public SupportedFeatures EnableAll()
    {
        // Adds every value the AddinFeature enum declares, so any value added to the enum is
        // included without changing this method.
        foreach (AddinFeature feature in Enum.GetValues(typeof(AddinFeature)))
        {
            features.Add(feature);
        }

        return this;
    }
}
