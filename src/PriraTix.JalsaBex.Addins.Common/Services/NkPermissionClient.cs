/*
 * Fetches the current user's capabilities for one hub project from the core service over REST.
 * GetPermissionsAsync builds the base URL from the active environment's address template and the
 * selected hub's region, then sends an authenticated GET; on a 401 it refreshes the token once and
 * retries. A 403 maps to an empty capability set, and other failures and null bodies raise
 * ApiException. An expired session surfaces as ApiRefreshTokenExpiredException, which
 * PermissionService treats as a reason to log out.
 */
using System;
using System.Net;
using System.Threading.Tasks;

using PriraTix.JalsaBex.Addins.Common.Exceptions;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Utils;

using log4net;

using Newtonsoft.Json;

using RestSharp;

using Resources = PriraTix.JalsaBex.Addins.Common.Properties.Resources;

namespace PriraTix.JalsaBex.Addins.Common.Services;

public class NkPermissionClient : INkPermissionClient
{
    private static readonly ILog Logger = LogManager.GetLogger(typeof(NkPermissionClient));
    /// <summary>
    /// This shared instance is handed to every caller on a 403, and its empty ActivityCenters makes
    /// each capability check deny.
    /// </summary>
    private static readonly ProjectUserCapabilityDto NoCapabilities = new()
    {
        ActivityCenters = Array.Empty<ActivityCenterCapabilityGroupDto>(),
    };

    private readonly IConfigurationProvider configurationProvider;
    private readonly JalsaBexApiAuthenticator authenticator;
    private readonly ICurrentProjectAndHubContextProvider currentProjectAndHubContextProvider;
    private readonly AddinReferenceBase addinReference;

    public NkPermissionClient(
        IConfigurationProvider configurationProvider,
        JalsaBexApiAuthenticator authenticator,
        ICurrentProjectAndHubContextProvider currentProjectAndHubContextProvider,
        AddinReferenceBase addinReference)
    {
        this.configurationProvider = configurationProvider;
        this.authenticator = authenticator;
        this.currentProjectAndHubContextProvider = currentProjectAndHubContextProvider;
        this.addinReference = addinReference;
    }

    public async Task<ProjectUserCapabilityDto> GetPermissionsAsync(string hubHashId, int projectId, string userId)
    {
        var linkCoreServiceBaseUrl = GetCoreServiceBaseUrl();
        var client = RestRequestFactory.GetRestClient(linkCoreServiceBaseUrl, authenticator, UserAgent);
        var requestUrl = $"/hubs/{hubHashId}/projects/{projectId}/users/{userId}/capabilities";
        var request = RestRequestFactory.Create(requestUrl, RestMethod.Get);

        // Only one retry follows a refresh. A second 401 means the new token is rejected too, so
        // the session is reported as expired rather than looping.
        var response = await client.ExecuteAsync(request).ConfigureAwait(false);
        if (response.StatusCode == HttpStatusCode.Unauthorized)
        {
            await RefreshTokenOrThrowSessionExpired().ConfigureAwait(false);
            response = await client.ExecuteAsync(request).ConfigureAwait(false);
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new ApiRefreshTokenExpiredException();
            }
        }

        // Forbidden => treat as no capabilities.
        if (response.StatusCode == HttpStatusCode.Forbidden)
        {
            Logger.Info($"User '{userId}' has no access to hub '{hubHashId}', project '{projectId}' (403); treating as no capabilities.");
            return NoCapabilities;
        }

        if (!response.IsSuccessful)
        {
            throw new ApiException(response, Resources.Error_ApiGenericError_Title);
        }

        var permissions = JsonConvert.DeserializeObject<ProjectUserCapabilityDto>(response.Content);
        // A body that deserializes to null, such as the JSON literal null, is treated as a failed
        // call rather than as no capabilities.
        return permissions ?? throw new ApiException(response, Resources.Error_ApiGenericError_Title);
    }

    /// <summary>
    /// Turns a failed refresh into the same exception as a repeated 401, so callers handle a single
    /// session-expired type.
    /// </summary>
    private async Task RefreshTokenOrThrowSessionExpired()
    {
        try
        {
            await authenticator.RefreshToken().ConfigureAwait(false);
        }
        catch (Authentication.RefreshTokenException)
        {
            throw new ApiRefreshTokenExpiredException();
        }
    }

    /// <summary>
    /// Sent with every request in the form JalsaBex/&lt;assembly version&gt; (&lt;runtime
    /// name&gt;/&lt;release version&gt;).
    /// </summary>
    private string UserAgent => $"JalsaBex/{addinReference.BaseAssemblyVersion} ({addinReference.SoftwareRuntimeName}/{addinReference.SoftwareReleaseVersion})";

    private string GetCoreServiceBaseUrl()
    {
        var activeEnvironment = configurationProvider.ActiveEnvironment
                ?? throw new InvalidOperationException("Active environment missing for permission request.");

        var baseCoreServiceAddress = GetBaseCoreServiceAddressOrThrow(activeEnvironment);
        // A missing hub or region summary collapses to null, which the region check then rejects.
        var dataCenterName = GetDataCenterNameOrThrow(currentProjectAndHubContextProvider.SelectedHub?.RegionSummary?.Location);
        // BaseCoreServiceAddress is a composite format string whose placeholder receives the
        // data-center name derived from the hub's region location.
        return string.Format(baseCoreServiceAddress, dataCenterName);
    }

    private static string GetBaseCoreServiceAddressOrThrow(
       EnvironmentConfiguration activeEnvironment
       ) {
        if (string.IsNullOrWhiteSpace(activeEnvironment.BaseCoreServiceAddress)) {
            throw new InvalidOperationException("Base core service address missing for environment '" + activeEnvironment.UniqueId + "'.");
        }

        return activeEnvironment.BaseCoreServiceAddress;
    }

    private static string GetDataCenterNameOrThrow(string azureRegionName) {
        if (string.IsNullOrWhiteSpace(azureRegionName)) {
            throw new InvalidOperationException("Hub region missing for permission request.");
        }

        return RegionHelper.GetDataCenterName(azureRegionName);
    }
}
