using System.Threading.Tasks;

namespace PriraTix.JalsaBex.Addins.Common.Interfaces;

public interface IFeatureFlagsCache
{
    /// <summary>
    /// Determines if the feature is enabled for the current user and current project.
    /// </summary>
    /// <param name="featureName">Case insensitive name</param>
    bool IsFeatureEnabled(string featureName);

    /// <summary>
    /// Reloads the cache and raises the FeatureFlagsChanged event.
    /// </summary>
    Task Reload();
}
