/*
 * Keeps the set of feature flag names enabled for the selected hub and project; Reload fetches
 * them from the API and IsFeatureEnabled queries them. With no logged-in user, or without both a
 * hub and a project selected, the set stays empty and every flag reads as disabled.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PriraTix.JalsaBex.Addins.Common.Interfaces;

namespace PriraTix.JalsaBex.Addins.Common.Services;

public class FeatureFlagsCache(
	IJalsaBexApiClient apiClient,
	ICurrentProjectAndHubContextProvider currentProjectAndHubProvider,
	ICurrentUserProvider currentUserProvider) : IFeatureFlagsCache
{
	private HashSet<string> enabledFeatureFlags = new();

	public async Task Reload()
	{
		// Cleared before the await, so queries made while a reload is in flight see no flags
		// enabled.
		enabledFeatureFlags.Clear();

		if (currentUserProvider.HasUserLoggedIn())
		{
			var hub = currentProjectAndHubProvider.HasSelectedHub
				? currentProjectAndHubProvider.SelectedHub
				: null;

			var project = currentProjectAndHubProvider.HasSelectedProject
				? currentProjectAndHubProvider.SelectedProject
				: null;

			if (hub is not null && project is not null)
			{
				var featureFlagsForProject = await apiClient.GetFeatureFlags(hub.Id, project.Id);
				// A new set replaces the old one; duplicate names collapse and lookups use the
				// default case-sensitive string comparison.
				enabledFeatureFlags = new HashSet<string>(featureFlagsForProject);
			}
		}
	}

	public bool IsFeatureEnabled(string featureName) =>
		enabledFeatureFlags.Contains(featureName);
}
